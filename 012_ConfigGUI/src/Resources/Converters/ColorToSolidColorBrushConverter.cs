using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ConfigGUI.Resources.Converters;

public class ColorToSolidColorBrushConverter : IValueConverter
{
    /// <summary>
    /// Each conversion gives a new frozen brush, held by no element and carrying no binding, so
    /// the colour stays whoever takes it. A non-Color value gives UnsetValue.
    /// </summary>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not Color color)
            return DependencyProperty.UnsetValue;

        var brush = new SolidColorBrush(color);
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// One-way only; bindings must not write back through this converter.
    /// </summary>
    public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
