/*
 * Converts an integer System.Drawing.Size to a WPF System.Windows.Size with the same width and
 * height as doubles, so 640×480 becomes 640.0×480.0.
 */
using System;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Converters
{
    public class DrawingToWindowsSizeConverter : ValueConverterBase<System.Drawing.Size>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(System.Drawing.Size value, Type targetType, object parameter)
        {
            return new System.Windows.Size(System.Convert.ToDouble(value.Width), System.Convert.ToDouble(value.Height));
        }

        #endregion
    }
}
