/*
 * Converts a float for binding to double, float, int or string targets, and converts doubles, ints
 * and numeric text back to float.
 */
using Catel.MVVM.Converters;
using System;
using System.Globalization;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    public class FloatConverter : ValueConverterBase<float>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(float value, Type targetType, object parameter)
        {
            // The binding's target type alone picks the result type.
            if (targetType == typeof(double))
            {
                return (double)value;
            }

            if (targetType == typeof(float))
            {
                return value;
            }

            if (targetType == typeof(int))
            {
                // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
                return (int)value;
            }

            if (targetType == typeof(string))
            {
                // Invariant formatting always writes "." as the decimal separator, whatever the
                // user's culture.
                return value.ToString(CultureInfo.InvariantCulture);
            }

            // UnsetValue tells WPF no value was produced for any other target type.
            return DependencyProperty.UnsetValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // Narrowing a double to float can lose precision, e.g. 0.1 comes back as the
                // nearest float.
                case double d: 
                    return (float)d;

                case int i: 
                    return (float)i;

                // Parsing tries the invariant culture first, matching the invariant formatting in
                // Convert, then the current culture, so input typed in the user's format still reads.
                case string s when float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var result)
                                   || float.TryParse(s, out result): 
                    return result;

                // Other inputs, including null and unparsable text, return UnsetValue so the bound
                // source is not updated.
                default:
                    return DependencyProperty.UnsetValue;
            }
        }
        #endregion
    }
}
