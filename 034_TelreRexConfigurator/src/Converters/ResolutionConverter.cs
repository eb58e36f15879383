/*
 * Turns a System.Drawing size into text such as "1920 x 1080" and parses text of that shape back
 * into a size when a bound value is edited.
 */
using Catel.MVVM.Converters;

using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TelreRex.Configurator.Converters
{
    public class ResolutionConverter : ValueConverterBase<Size>
    {
        /// <summary>
        /// Matches digits, optional spaces, a lowercase x, optional spaces, then digits; the
        /// pattern is not anchored, so the first match inside longer text is used.
        /// </summary>
        private const string Pattern = @"(?<width>\d+)\s*x\s*(?<height>\d+)";

        protected override object Convert(Size value, Type targetType, object parameter)
        {
            return value.Width + " x " + value.Height;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string stValue)
            {
                Match m = new Regex(Pattern).Match(stValue);

                if (m.Success)
                {
                    if (int.TryParse(m.Groups["width"].Value, out int width))
                    {
                        if (int.TryParse(m.Groups["height"].Value, out int height))
                        {
                            return new Size(width, height);
                        }
                    }
                }
            }

            // Anything that is not a string, text with no match, or numbers too large for int
            // falls through to the base class behavior.
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
