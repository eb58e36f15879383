/*
 * Immutable video frame settings: rate, width, height and pixel format. The format defaults to
 * None when the caller omits it.
 */
namespace TelreRex.Codec.Export;

public class FrameParams
{
    public double FrameRate { get; }

    public int FrameWidth { get; }

    public int FrameHeight { get; }

    public PixelFormat FrameFormat { get; }

    public FrameParams(double frameRate, int frameWidth, int frameHeight, PixelFormat frameFormat = PixelFormat.None)
    {
        FrameFormat = frameFormat;
        FrameRate = frameRate;
        FrameWidth = frameWidth;
        FrameHeight = frameHeight;
    }
}
