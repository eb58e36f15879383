/*
 * Two BinaryMessage types that carry their raw bytes without decoding them.
 */
namespace TelreRex
{

    internal class ConnectedHardwareEvent : BinaryMessage
    {
        public ConnectedHardwareEvent(byte[] data) :base(data) { }
    }

    internal class UplinkMessage : BinaryMessage
    {
        public UplinkMessage(byte[] data) :base(data) { }
    }
}
