/*
 * Multi-value converter that picks an orientation: the first bound value when it carries one,
 * otherwise the second as a fallback.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelreRex.Reports.Visitors.Converters
{
    public class OrientationConverter : IMultiValueConverter
    {
        public object? Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset first source yields null; a null first value falls back to values[1], which
            // must then be an Orientation or the cast throws.
            if (Equals(values[0], DependencyProperty.UnsetValue))
            {
                return null;
            }

            var value = (Orientation?)values[0];
            return value ?? (Orientation)values[1];
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
