namespace TelreRex.Codec.Export;

/// <summary>
/// Immutable holder; values are not validated here.
/// </summary>
public class FrameParams
{
    public double FrameRate { get; }

    public int FrameWidth { get; }

    public int FrameHeight { get; }

    public FrameParams(double frameRate, int frameWidth, int frameHeight)
    {
        FrameRate = frameRate;
        FrameWidth = frameWidth;
        FrameHeight = frameHeight;
    }
}
