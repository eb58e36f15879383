/*
 * Shows a time zone offset as text such as "UTC+5" and parses that form back into a whole-hour
 * time span.
 */
using Catel.MVVM.Converters;

using System;

namespace TelreRex.Configurator.Converters
{
    public class TimeZoneOffsetConverter : ValueConverterBase<TimeSpan>
    {
        protected override object Convert(TimeSpan value, Type targetType, object parameter)
        {
            // Only the Hours component is shown, so minutes are dropped. The three-section format
            // gives "+5" for 5, "-3" for -3 and "+0" for zero, so an offset of 5h30m shows as
            // "UTC+5".
            return $"UTC{value.Hours:+#;-#;+0}";
        }

        protected override object ConvertBack(object value, Type targetType, object parameter)
        {
            if (value is string stringValue)
            {
                if (stringValue.StartsWith("UTC") && stringValue.Length > 3)
                {
                    stringValue = stringValue.Substring(3);
                    bool isnegative = stringValue[0] == '-';

                    // The first character after "UTC" is always taken as the sign and skipped.
                    // "UTC-3" gives -3 hours and "UTC+5" gives 5 hours.
                    if (int.TryParse(stringValue.Substring(1), out int hours))
                    {
                        return new TimeSpan(isnegative ? -hours : hours, 0, 0);
                    }
                }
            }

            return base.ConvertBack(value, targetType, parameter);
        }
    }
}
