/*
 * Maps each connection state of a server to its localized status text for display. The alias
 * ServerStates names the same enum used as the generic argument, so the cases compare against the
 * bound value directly.
 */
using Catel.MVVM.Converters;

using SDK = TelreRex.Configurator.SDK;
using ServerStates = TelreRex.Configurator.SDK.Models.Servers.ServerState;

using System;

namespace TelreRex.Configurator.Converters
{
    public class ServerStateConverter : ValueConverterBase<SDK.Models.Servers.ServerState>
    {
        protected override object Convert(ServerStates value, Type targetType, object parameter)
        {
            switch (value)
            {
                case ServerStates.Disconnected:
                    return SDK.Localization.NoConnection;

                case ServerStates.Connecting:
                    return SDK.Localization.Connecting;

                case ServerStates.BadAuthorization:
                    return SDK.Localization.AccessDenied;

                case ServerStates.Connected:
                    return SDK.Localization.Connected;

                case ServerStates.InvalidVersion:
                    return SDK.Localization.InvalidVersion;

                case ServerStates.InvalidConfig:
                    return SDK.Localization.InvalidConfig;

                case ServerStates.ConnectionsLimitReached:
                    return SDK.Localization.ConnectionsLimitReached;

                // Any state not listed above, including a numeric value with no named member,
                // shows as an empty string instead of failing.
                default:
                    return "";
            }
        }
    }
}
