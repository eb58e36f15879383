/*
 * Shows a bool as the localized Yes or No text, overriding only the forward conversion and not
 * ConvertBack.
 */
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return text value for bool value
    /// </summary>
    public class BooleanToYesNoConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            return value ? Localization.Yes : Localization.No;
        }

        #endregion
    }
}
