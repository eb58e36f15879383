using Catel.MVVM.Converters;
using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return <see cref="Visibility.Collapsed"/> if value is null, else <see cref="Visibility.Visible"/>
    /// </summary>
    public class NullToCollapsingVisibilityConverter : ValueConverterBase<object>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(object value, Type targetType, object parameter)
        {
            // Only null collapses; empty strings, zero and empty collections stay visible.
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
