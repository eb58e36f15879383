using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TelreRex.Configurator.Converters
{
    public partial class WidthHeightToRectConverter
    {
        /// <summary>
        /// A rectangle at the origin of the given width and height (the first two values); an
        /// empty rectangle while either is not a number yet.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Length >= 2 && values[0] is double width && values[1] is double height
                ? new Rect(0, 0, width, height)
                : Rect.Empty;
        }
    }
}
