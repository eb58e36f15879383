/*
 * Bounds the height of a size setting from above or from below; width plays no part. The reference
 * is a fraction and is shown in messages multiplied by 100.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class MaxSizeHeightChecker : BaseCheckerInside<SizeF, float>
    {
        public MaxSizeHeightChecker(Func<SizeF> input, float check) : base(input, check)
        {
            // Equal heights pass: with reference 0.4, heights 0.4 and 0.3 pass and 0.5 fails.
            Checker = x => x.Value().Height.CompareTo(CheckValue) <= 0;
        }

        /// <summary>
        /// A reference of 0.4 gives "40". The invariant culture keeps the decimal separator a point
        /// whatever the user's locale.
        /// </summary>
        protected override string GetCheckerValueName() => (CheckValue * 100).ToString(CultureInfo.InvariantCulture);

        public override string GetError()
        {
            return $"Параметр \"Максимальная высота объекта\" должен быть <= \"{GetCheckerValueName()}\"";
        }
    }


    public class MinSizeHeightChecker : BaseCheckerInside<SizeF, float>
    {
        public MinSizeHeightChecker(Func<SizeF> input, float check) : base(input, check)
        {
            // Equal heights pass: with reference 0.12, heights 0.12 and 0.2 pass and 0.1 fails.
            Checker = x => x.Value().Height.CompareTo(CheckValue) >= 0;
        }

        protected override string GetCheckerValueName() => (CheckValue * 100).ToString(CultureInfo.InvariantCulture);

        public override string GetError()
        {
            return $"Параметр \"Минимальная высота объекта\" должен быть >= \"{GetCheckerValueName()}\"";
        }
    }
}
