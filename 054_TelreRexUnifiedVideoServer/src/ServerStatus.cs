/*
 * Holds the device info and camera list read in one status poll, so two polls can be handled as a
 * single value.
 */
using TelreRex.Client.SDK;
using TelreRex.UnifiedVideoApiClient.Types;

namespace TelreRex.UnifiedVideoServer
{
    internal class ServerStatus : JsonComparer<ServerStatus>
    {
        public DeviceInfo ServerInfo { get; }

        public Cameras Channels { get; }

        public ServerStatus(DeviceInfo serverInfo, Cameras channels)
        {
            ServerInfo = serverInfo;
            Channels = channels;
        }
    }
}
