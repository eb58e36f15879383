using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.TelreRex;

/// <summary>
/// A decoded frame of the video server, with the number of its key frame and whether it came from
/// the channel's substream.
/// </summary>
public class TelreRexFrame : VideoFrame
{
    public TelreRexFrame(RasterImage raster) : base(raster)
    {
    }

    public int KeyFrameIdx { get; init; }

    public bool IsSubstream { get; init; }
}
