/*
 * Maps a bool to Visible or Collapsed, reversed when the parameter is the string "Invert". Any
 * non-bool value gives Collapsed, and ConvertBack always returns null.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ConfigGUI.Resources.Converters
{
    public class BoolVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is not bool)
                return Visibility.Collapsed;
            // The match against "Invert" is exact and case-sensitive.
            if (parameter is string mode && mode.Equals("Invert"))
                return ((bool) value) ? Visibility.Collapsed : Visibility.Visible;
            return ((bool) value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            null;
    }
}
