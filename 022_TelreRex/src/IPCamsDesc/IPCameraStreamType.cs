/*
 * Camera stream codec: MJPEG is 0 and the default, H264 is 1.
 */
namespace TelreRex.IPCamsDesc
{
    internal enum IPCameraStreamType : int
    {
        MJPEG,
        H264
    }
}
