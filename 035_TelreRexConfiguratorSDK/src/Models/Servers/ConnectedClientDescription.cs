/*
 * Immutable record of one client connected to a server: its user name, address and port, the
 * interface it connected on, and whether it is a player and subscribed to notifications. Values
 * are stored exactly as passed, with no validation.
 */
using System.Net;

namespace TelreRex.Configurator.SDK.Models.Servers
{
#pragma warning disable SA1600
    public class ConnectedClientDescription
    {
        public string UserName { get; }

        public IPAddress HostIP { get; }

        public int Port { get; }

        public int ConnectedInterface { get; }

        public bool IsPlayer { get; }

        public bool IsNotificationSubscribed { get; }

        public ConnectedClientDescription(
            string userName,
            IPAddress hostIP,
            int port,
            int connectedInterface,
            bool isPlayer,
            bool isNotificationSubscribed)
        {
            UserName = userName;
            HostIP = hostIP;
            Port = port;
            ConnectedInterface = connectedInterface;
            IsPlayer = isPlayer;
            IsNotificationSubscribed = isNotificationSubscribed;
        }
    }
#pragma warning restore SA1600
}
