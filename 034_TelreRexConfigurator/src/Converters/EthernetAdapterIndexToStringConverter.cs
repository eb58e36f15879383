/*
 * Turns a zero-based network adapter index into its localized display label.
 */
using Catel.MVVM.Converters;
using System;
using TelreRex.Configurator.SDK;

namespace TelreRex.Configurator.Converters
{
    public class EthernetAdapterIndexToStringConverter : ValueConverterBase<int>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(int value, Type targetType, object parameter)
        {
            switch (value)
            {
                // The mapping is not in order: index 0 shows adapter 1, index 1 shows adapter 4
                // for clients, index 2 shows adapter 3 and index 3 shows adapter 2, both for
                // cameras.
                case 0:
                    return $"{Localization.NetworkAdapter} 1";

                case 1:
                    return $"{Localization.NetworkAdapter} 4 ({Localization.Clients})";

                case 2:
                    return $"{Localization.NetworkAdapter} 3 ({Localization.Cameras})";

                case 3:
                    return $"{Localization.NetworkAdapter} 2 ({Localization.Cameras})";

                // Any other index shows the raw index number unchanged.
                default:
                    return $"{Localization.NetworkAdapter} {value}";
            }
        }
        #endregion
    }
}
