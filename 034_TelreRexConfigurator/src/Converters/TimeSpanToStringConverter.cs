/*
 * Shows a time span in its default string form and parses edited text back into a time span.
 */
using Catel.MVVM.Converters;

using System;

namespace TelreRex.Configurator.Converters
{
    public class TimeSpanToStringConverter : ValueConverterBase<TimeSpan>
    {
        protected override object Convert(TimeSpan value, Type targetType, object parameter)
        {
            return value.ToString();
        }

        protected override object ConvertBack(object value, Type targetType, object parameter)
        {
            if (value is string stringValue)
            {
                if (TimeSpan.TryParse(stringValue, out TimeSpan timeSpan))
                {
                    return timeSpan;
                }
            }

            // Text that TimeSpan.TryParse rejects, and any value that is not a string, is left to
            // the base class.
            return base.ConvertBack(value, targetType, parameter);
        }
    }
}
