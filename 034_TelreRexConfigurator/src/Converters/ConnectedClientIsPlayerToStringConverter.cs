using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Returns text if setting property tree node is requeted by player
    /// </summary>
    public class ConnectedClientIsPlayerToStringConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            // False yields an empty string so the column stays blank instead of showing a negative
            // label.
            if (!value)
            {
                return string.Empty;
            }

            return Localization.Archive;
        }
        #endregion
    }
}
