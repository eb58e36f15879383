/*
 * Describes one client connected to the server; the properties are plain settable values.
 */
namespace TelreRex
{
    public class ConnectedClientInfo
    {
        public int UserID { get; set; }
        public int HostIP { get; set; }
        public int Port { get; set; }
        public int ConnectedInterface { get; set; }

        public bool IsPlayer { get; set; }

        /// <summary>
        /// True when bit 24 of UserID is set, for example 0x01000005.
        /// </summary>
        public bool IsExternal => (UserID & 0x01_00_00_00) != 0;

        public bool IsNotificationSubscribed { get; set; }
    }
}
