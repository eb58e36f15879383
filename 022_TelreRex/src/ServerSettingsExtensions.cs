using JetBrains.Annotations;
using TelreRex.Settings;
using TelreRex.Settings.Security;

namespace TelreRex
{
    /// <summary>
    /// Additional extensions for server settings.
    /// </summary>
    [PublicAPI]
    public static class ServerSettingsExtensions
    {
        /// <summary>
        /// Get common settings
        /// </summary>
        /// <returns>Common settings</returns>
        [PublicAPI]
        public static CommonSettings GetCommonSettings(this TelreRexServer server)
            => new CommonSettings(server.Settings, server.Channels, server.Version);
        
        /// <summary>
        /// Get server time settings
        /// </summary>
        /// <returns>Server time settings</returns>
        [PublicAPI]
        public static ServerTimeSettings GetTimeSettings(this TelreRexServer server)
            => new ServerTimeSettings(server.Settings);
        
        /// <summary>
        /// Get authentication server settings
        /// </summary>
        /// <returns>Authentication server settings</returns>
        [PublicAPI]
        public static AuthServerSettings GetAuthServerSettings(this TelreRexServer server)
            => new AuthServerSettings(server.Settings.AuthServer, server.Version);
        
        /// <summary>
        /// Get redirect to safe region settings
        /// </summary>
        /// <returns>Redirect to safe region settings</returns>
        [PublicAPI]
        public static RedirectToSafeRegionSettings GetRedirectToSafeRegionSettings(this TelreRexServer server)
            => new RedirectToSafeRegionSettings(server.Settings);
        
        /// <summary>
        /// Get network settings
        /// </summary>
        /// <returns>Network settings</returns>
        [PublicAPI]
        public static NetworkSettings GetNetworkSettings(this TelreRexServer server)
            => new NetworkSettings(server.Settings, server.Version);
        
        /// <summary>
        /// Get security permissions settings
        /// </summary>
        /// <returns>Security permissions settings</returns>
        [PublicAPI]
        public static SecurityPermissionsSettings GetSecurityPermissions(this DirectConnectedServer server) 
            => new SecurityPermissionsSettings(server);
        
        /// <summary>
        /// Get storage settings
        /// </summary>
        /// <returns>Storage settings</returns>
        [PublicAPI]
        public static StorageSettings GetStorageSettings(this TelreRexServer server)
            => new StorageSettings(server.Settings);

        /// <summary>
        /// Get SNMP settings (simple network management protocol)
        /// </summary>
        /// <returns>SNMP settings</returns>
        [PublicAPI]
        public static SNMPSettings GetSNMPSettings(this TelreRexServer server)
            => new SNMPSettings(server.Settings.SNMP);

        /// <summary>
        /// Get user settings
        /// </summary>
        /// <param name="server"><see cref="TelreRexServer"/></param>
        /// <param name="userId">user ID. To get ID use <see cref="ServerSettingsExtensions.GetSecurityPermissions"/></param>
        /// <param name="userSettings">User settings <see cref="UserSettings"/>.</param>
        [PublicAPI]
        public static bool TryGetUserSettings(this DirectConnectedServer server, int userId, out UserSettings? userSettings)
        {
            // The third out value of TryGetUserById is not needed and is discarded.
            if (server.Security.Users.TryGetUserById(userId, out var user, out _))
            {
                userSettings = new UserSettings(user);
                return true;
            }

            // On failure the out value is null and false is returned, so callers must check the
            // result before using userSettings.
            userSettings = default;
            return false;
        }

        /// <summary>
        /// Get time zone settings
        /// </summary>
        /// <param name="server"><see cref="TelreRexServer"/></param>
        [PublicAPI]
        public static TimeZonesSettings GeTimeZonesSettings(this TelreRexServer server)
            => new TimeZonesSettings(server.Settings.Timezone);

        /// <summary>
        /// <see cref="EthernetAdaptersStates"/>
        /// </summary>
        /// <param name="server"><see cref="TelreRexServer"/></param>
        [PublicAPI]
        public static EthernetAdaptersStates GetEthernetAdaptersStates(this TelreRexServer server)
            => new EthernetAdaptersStates(server);

        /// <summary>
        /// Get long term storage settings <see cref="LongTermStorageSettings"/>
        /// </summary>
        /// <param name="server"><see cref="TelreRexServer"/></param>
        [PublicAPI]
        public static LongTermStorageSettings GetLongTermStorageSettings(this TelreRexServer server)
            => LongTermStorageSettings.Create(server);

        /// <summary>
        /// Get integration digest settings
        /// </summary>
        /// <param name="server"><see cref="TelreRexServer"/></param>
        [PublicAPI]
        public static IntegrationDigestSettings GetIntegrationDigestSettings(this TelreRexServer server)
            => new IntegrationDigestSettings(server.Settings);

        /// <summary>
        /// Get integration settings
        /// </summary>
        /// <param name="server"><see cref="TelreRexServer"/></param>
        [PublicAPI]
        public static IntegrationSettings GetIntegrationSettings(this TelreRexServer server)
            => new IntegrationSettings(server.Settings, server.Version);

        /// <summary>
        /// Get NAT settings
        /// </summary>
        [PublicAPI]
        public static NATSettings GetNATSettings(this TelreRexServer server)
            => new NATSettings(server.Settings.NAT);

        /// <summary>
        /// Get external settings
        /// </summary>
        /// <param name="server"><see cref="TelreRexServer"/></param>
        [PublicAPI]
        public static ExternalSystemsSettings GetExternalSystemsSettings(this TelreRexServer server)
            => new ExternalSystemsSettings(server.Settings, server.Version);
    }
}
