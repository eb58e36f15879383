/*
 * Camera protocol kinds; Unknow is 0, the enum's default value.
 */
namespace TelreRex.IPCamsDesc
{
    internal enum IPCamProtocolType : int
    {
        Unknow = 0,
        Arecont,
        DorderixVision,
        HTTP,
        RTSP
    }
}
