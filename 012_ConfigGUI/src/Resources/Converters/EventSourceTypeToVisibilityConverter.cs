/*
 * One-way WPF binding converter that shows an element only when the bound EventSourceType is
 * LocalFile and collapses it otherwise, the inverse of EventSourceTypeToCollapsedConverter.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ConfigGUI.Resources.Converters;

public class EventSourceTypeToVisibilityConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a boxed EventSourceType; a null or any other type makes this unboxing
        // cast throw.
        var is_local_file = (TelreRex.Analytics.SDK.EventSourceType)value;

        return is_local_file == TelreRex.Analytics.SDK.EventSourceType.LocalFile ? Visibility.Visible : Visibility.Collapsed;
    }

    public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
