/*
 * Exposes a nullable TimeSpan as a number of seconds for editing, and turns a number or numeric
 * text back into a TimeSpan, with optional rounding to whole seconds.
 */
using System;
using System.Globalization;
using System.Windows;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Converters
{
    public class TimeSpanToSecondsConverter : ValueConverterBase<TimeSpan?>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(TimeSpan? value, Type targetType, object parameter)
        {
            if (!value.HasValue)
            {
                // A null TimeSpan gives UnsetValue rather than zero.
                return DependencyProperty.UnsetValue;
            }

            if (RoundToSeconds)
            {
                // Math.Round defaults to rounding halves to even, so 2.5 s gives 2 and 3.5 s gives
                // 4.
                return (int)Math.Round(value.Value.TotalSeconds);
            }

            return value.Value.TotalSeconds;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan GetTimeSpan(double seconds)
            {
                return TimeSpan.FromSeconds(RoundToSeconds ? Math.Round(seconds) : seconds);
            }

            // Ints are already whole seconds and skip rounding. Text is parsed with the current
            // culture, and unparsable text or other types give UnsetValue.
            return value switch
            {
                double second => GetTimeSpan(second),
                int second => TimeSpan.FromSeconds(second),
                string s => double.TryParse(s, out var result) ? GetTimeSpan(result) : DependencyProperty.UnsetValue,
                _ => DependencyProperty.UnsetValue
            };
        }

        /// <summary>
        /// Applies to both directions, and is false unless set on the converter instance.
        /// </summary>
        public bool RoundToSeconds { get; set; }

        #endregion
    }
}
