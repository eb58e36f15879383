using TelreRex.Codec.Interop;

namespace TelreRex.Codec;

public static class AVFrameHelpers
{
    /// <summary>
    /// Copies a packed picture (rows without padding) into the frame's own buffer; false when size
    /// is smaller than such a picture.
    /// </summary>
    public static bool FillAVFrame(AVFrameHandle frame, IntPtr data, int size, int width, int height, PixelFormat format)
    {
        return NativeMethods.AVFrame_Fill(frame.DangerousGetHandle(), data, size, width, height, format);
    }
}
