/*
 * Shows an element only when a nullable bool is exactly false.
 */
using Catel.MVVM.Converters;
using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return <see cref="Visibility.Visible"/> if <see langword="false"/>, else <see cref="Visibility.Collapsed"/>
    /// </summary>
    public class OppositeNullableBoolToCollapsingVisibilityConverter : ValueConverterBase<bool?>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool? value, Type targetType, object parameter)
        {
            // Null collapses the element just as true does.
            return value.HasValue && !value.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Hidden or Collapsed maps back to true and Visible maps to false. Any value that is not a
        /// Visibility also gives false.
        /// </summary>
        protected override object ConvertBack(object value, Type targetType, object parameter)
        {
            return value is Visibility visibility && visibility != Visibility.Visible;
        }

        #endregion
    }
}
