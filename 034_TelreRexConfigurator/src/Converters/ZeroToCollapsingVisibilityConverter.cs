using Catel.MVVM.Converters;
using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return <see cref="Visibility.Collapsed"/> if value is zero, else <see cref="Visibility.Visible"/>
    /// </summary>
    public class ZeroToCollapsingVisibilityConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            // Only exact zero collapses; negative values are shown, and collapsed space is
            // released from layout.
            return value == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
