/*
 * Maps a bool to the localized On or Off text, and maps that same text back to a bool.
 */
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using System;
using System.Globalization;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return text value for bool value
    /// </summary>
    public class BooleanToOnOffConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            return value ? Localization.On : Localization.Off;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value passes straight through as null instead of becoming false.
            if (value == null)
            {
                return null;
            }

            // The match is exact string equality with the localized text, so different casing or
            // extra spaces do not match.
            if (value.ToString() == Localization.On)
            {
                return true;
            }

            if (value.ToString() == Localization.Off)
            {
                return false;
            }

            // Any other text is left to the base class.
            return base.ConvertBack(value, targetType, parameter, culture);
        }

        #endregion
    }
}
