using Catel.MVVM.Converters;
using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return <see cref="Visibility.Hidden"/> if value is zero, else <see cref="Visibility.Visible"/>
    /// </summary>
    public class ZeroToHidingVisibilityConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            // Hidden keeps the element's layout space, unlike the collapsing variant, so
            // surrounding controls do not shift.
            return value == 0 ? Visibility.Hidden : Visibility.Visible;
        }

        #endregion
    }
}
