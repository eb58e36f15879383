/*
 * Names the transport for a flag: true gives "TCP" and false gives "UDP".
 */
using System;
using Catel.MVVM.Converters;

namespace TelreRex.Configurator.Converters
{
    public class UseTCPToRTSTransportConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            return value ? "TCP" : "UDP";
        }
        #endregion
    }
}
