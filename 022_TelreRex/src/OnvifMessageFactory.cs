/*
 * Chooses the ONVIF command packet format: version 1 gets Ver1, and every other value, including 0
 * or negatives, gets Ver2.
 */
namespace TelreRex
{
    static class OnvifMessageFactory
    {
        public static IOnvifCommandsPacket Create(int version)
        {
            if (version == 1)
            {
                return new OnvifCommandsPacketVer1();
            }

            return new OnvifCommandsPacketVer2();
        }
    }
}
