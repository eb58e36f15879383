using Catel.MVVM.Converters;
using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return <see cref="Visibility.Visible"/> if value is null, else <see cref="Visibility.Collapsed"/>
    /// </summary>
    public class NonNullToCollapsingVisibilityConverter : ValueConverterBase<object>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(object value, Type targetType, object parameter)
        {
            // Any non-null object collapses the element, including empty strings and empty
            // collections.
            return value != null ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
