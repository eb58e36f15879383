// Stand-in for RtspClientSharp's RawFrame: one frame as it came off the stream.
namespace RtspClientSharp.RawFrames;

public abstract class RawFrame
{
    protected RawFrame(DateTime timestamp, ArraySegment<byte> frameSegment)
    {
        Timestamp = timestamp;
        FrameSegment = frameSegment;
    }

    public DateTime Timestamp { get; }

    public ArraySegment<byte> FrameSegment { get; }
}
