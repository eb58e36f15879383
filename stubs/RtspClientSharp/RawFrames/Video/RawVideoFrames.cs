// Stand-in for RtspClientSharp's video frames (RawFrames.Video): H.264 and H.265 access units as
// Annex B byte streams (start codes before each NAL unit), with key frames carrying their parameter
// sets apart, and JPEG pictures.
namespace RtspClientSharp.RawFrames.Video;

public abstract class RawVideoFrame : RawFrame
{
    protected RawVideoFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment)
    {
    }
}

public class RawJpegFrame : RawVideoFrame
{
    public RawJpegFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment)
    {
    }
}

/// <summary>
/// The slices of one access unit; SeiSegment holds its SEI units, default when there are none.
/// </summary>
public abstract class RawH264Frame : RawVideoFrame
{
    protected RawH264Frame(DateTime timestamp, ArraySegment<byte> frameSegment, ArraySegment<byte> seiSegment)
        : base(timestamp, frameSegment)
    {
        SeiSegment = seiSegment;
    }

    public ArraySegment<byte> SeiSegment { get; }
}

public class RawH264IFrame : RawH264Frame
{
    public RawH264IFrame(DateTime timestamp, ArraySegment<byte> frameSegment, ArraySegment<byte> spsPpsSegment,
        ArraySegment<byte> seiSegment = default) : base(timestamp, frameSegment, seiSegment)
    {
        SpsPpsSegment = spsPpsSegment;
    }

    public ArraySegment<byte> SpsPpsSegment { get; }
}

public class RawH264PFrame : RawH264Frame
{
    public RawH264PFrame(DateTime timestamp, ArraySegment<byte> frameSegment, ArraySegment<byte> seiSegment = default)
        : base(timestamp, frameSegment, seiSegment)
    {
    }
}

public abstract class RawH265Frame : RawVideoFrame
{
    protected RawH265Frame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment)
    {
    }
}

public class RawH265IFrame : RawH265Frame
{
    public RawH265IFrame(DateTime timestamp, ArraySegment<byte> frameSegment, ArraySegment<byte> parametersBytesSegment)
        : base(timestamp, frameSegment)
    {
        ParametersBytesSegment = parametersBytesSegment;
    }

    public ArraySegment<byte> ParametersBytesSegment { get; }
}

public class RawH265PFrame : RawH265Frame
{
    public RawH265PFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment)
    {
    }
}
