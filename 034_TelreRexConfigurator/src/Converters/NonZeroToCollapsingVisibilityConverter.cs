using Catel.MVVM.Converters;
using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return <see cref="Visibility.Visible"/> if value is zero, else <see cref="Visibility.Collapsed"/>
    /// </summary>
    public class NonZeroToCollapsingVisibilityConverter: ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            // Inverse of the zero converter: only exact zero is shown, any other value, including
            // negatives, collapses.
            return value != 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
