/*
 * Checks the source's frame size and frame rate against minimum values.
 */
using System;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class MinResolutionChecker : BaseCheckerInside<VideoSourceData, (int, int)>
    {
        public MinResolutionChecker(Func<VideoSourceData> input, (int, int) check) : base(input, check)
        {
            Checker = CheckMinResolution()!;
        }

        private Predicate<CheckerArgs<VideoSourceData>>? CheckMinResolution()
        {

            return x =>
            {
                var settings = x.Value();
                // Both dimensions must reach the minimum. Against (1920, 1080), 1920x1080 passes
                // and 2560x1000 fails on height.
                if (settings.MainFrameWidth >= CheckValue.Item1 && settings.MainFrameHeight >= CheckValue.Item2)
                    return true;
                return false;
            };

        }

        public override string GetError()
        {
            // Shows the reference as width x height, for example "1920x1080".
            return $"Разрешение должно быть >= \"{$"{CheckValue.Item1}x{CheckValue.Item2}"}\"";
        }
    }

    public class MinFPSChecker : BaseCheckerInside<VideoSourceData, int>
    {
        public MinFPSChecker(Func<VideoSourceData> input, int check) : base(input, check)
        {
            // Equal rates pass: with a minimum of 5, a 5 fps source passes and a 4 fps source
            // fails.
            Checker = x => x.Value().Fps.CompareTo(CheckValue) >= 0;
        }

        public override string GetError()
        {
            return $"Частота кадров должна быть >= \"{CheckValue} fps\"";
        }
    }
}
