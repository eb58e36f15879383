/*
 * Validates a list of colours. One rule requires each colour to reach the threshold in at least
 * one RGB channel, and the other requires every two colours to differ strongly in at least one
 * channel. Both rules read the colours through the getter on each Check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class MinColorChecker : BaseCheckerInside<IEnumerable<Color>, byte>
    {
        public MinColorChecker(Func<IEnumerable<Color>> input, byte check) : base(input, check)
        {
            // The null-forgiving operator only silences the nullable return type; the method
            // returns a lambda.
            Checker = CheckMinColor()!;
        }

        private Predicate<CheckerArgs<IEnumerable<Color>>>? CheckMinColor()
        {
            return x =>
            {
                foreach (var color in x.Value())
                {
                    // A colour fails when all three channels are below the threshold. With 190,
                    // (200,10,10) passes and (150,150,150) fails; an empty list passes.
                    if (color.R < CheckValue && color.G < CheckValue && color.B < CheckValue)
                        return false;
                }
                return true;
            };
        }

        public override string GetError()
        {
            return $"Для каждого цвета – одна из компонент RGB должна быть >= \"{GetCheckerValueName()}\"";
        }
    }

    public class MinColorPackChecker : BaseCheckerInside<IEnumerable<Color>, byte>
    {
        public MinColorPackChecker(Func<IEnumerable<Color>> input, byte check) : base(input, check)
        {
            Checker = CheckMinColor()!;
        }

        private Predicate<CheckerArgs<IEnumerable<Color>>>? CheckMinColor()
        {
            return x =>
            {
                // Copying to an array enumerates the source only once and allows indexing.
                var colors = x.Value().ToArray();

                for (int i = 0; i < colors.Length; i++)
                {
                    for (int j = 0; j < colors.Length; j++)
                    {
                        if (j == i)
                            continue;

                        // A pair fails when every channel differs by less than 120. (255,0,0)
                        // against (200,0,0) differs by 55, 0 and 0 and fails, while (255,0,0)
                        // against (0,0,255) differs by 255 in red and passes. Fewer than two
                        // colours pass.
                        if (Math.Abs(colors[i].R - colors[j].R) < 120 &&
                            Math.Abs(colors[i].G - colors[j].G) < 120 &&
                            Math.Abs(colors[i].B - colors[j].B) < 120)
                            return false;
                    }
                }

                return true;
            };
        }

        public override string GetError()
        {
            return $"Для каждой пары цветов – разность между одной из компонент RGB должна быть >= \"{GetCheckerValueName()}\"";
        }
    }


}
