namespace TelreRex
{
    /// <summary>
    /// The bits of a user's misc deny values (TelreRexDeny's bit masks): the server, its log and
    /// the devices.
    /// </summary>
    internal static class DenyMiscFlags
    {
        public const int Server = TelreRexDeny.ServerBitMask;
        public const int Log = TelreRexDeny.LogBitMask;
        public const int Devices = TelreRexDeny.DevicesBitMask;
    }
}
