/*
 * The reverse multi-value conversion returns an empty array whatever value comes in.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelreRex.Configurator.Converters
{
    public partial class WidthHeightToRectConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Array.Empty<object>();
        }
        #endregion
    }
}
