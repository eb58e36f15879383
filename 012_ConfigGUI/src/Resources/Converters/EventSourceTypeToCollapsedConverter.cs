/*
 * One-way WPF binding converter that collapses an element when the bound EventSourceType is
 * LocalFile and shows it for every other value, the inverse of
 * EventSourceTypeToVisibilityConverter.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ConfigGUI.Resources.Converters;

public class EventSourceTypeToCollapsedConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a boxed EventSourceType; a null or any other type makes this unboxing
        // cast throw.
        var is_local_file = (TelreRex.Analytics.SDK.EventSourceType)value;

        return is_local_file == TelreRex.Analytics.SDK.EventSourceType.LocalFile ? Visibility.Collapsed : Visibility.Visible;
    }

    public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
