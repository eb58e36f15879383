/*
 * Shows the localized subscribed-to-notifications text when the flag is true.
 */
using System;
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Returns text if setting has subscribtion to events
    /// </summary>
    public class ConnectedClientNotificationsToStringConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            // False gives an empty string, so nothing is displayed instead of a negative label.
            if (!value)
            {
                return string.Empty;
            }

            return Localization.NotificationIsSubscribed;
        }
        #endregion
    }
}
