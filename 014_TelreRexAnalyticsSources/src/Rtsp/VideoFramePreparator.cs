/*
 * Turns a received RTSP video frame into the single byte segment that the decoder is fed. JPEG
 * frames, and H.264/H.265 frames that are not I-frames, pass their frame bytes through unchanged.
 * H.264 and H.265 I-frames get their parameter-set bytes merged in front of the frame bytes, so
 * each key frame reaches the decoder together with its parameter sets.
 */
using RtspClientSharp.RawFrames.Video;
using System;

namespace TelreRex.Analytics.Sources.Rtsp;

internal abstract class VideoFramePreparator
{
    public abstract ArraySegment<byte> Prepare(RawVideoFrame frame);
}

internal class JpegFramePreparator : VideoFramePreparator
{
    public override ArraySegment<byte> Prepare(RawVideoFrame frame) => frame.FrameSegment;
}

internal class H264FramePreparator : VideoFramePreparator
{
    public override ArraySegment<byte> Prepare(RawVideoFrame frame) =>
        frame switch
        {
            RawH264IFrame iFrame =>
                iFrame.SpsPpsSegment
                    .GetSegmentsOrNull()
                    .MergeWith(iFrame.FrameSegment.GetSegmentsOrNull()),
            _ => frame.FrameSegment,
        };
}

internal class H265FramePreparator : VideoFramePreparator
{
    public override ArraySegment<byte> Prepare(RawVideoFrame frame) =>
        frame switch
        {
            RawH265IFrame iFrame =>
                iFrame.ParametersBytesSegment
                    .GetSegmentsOrNull()
                    .MergeWith(iFrame.FrameSegment.GetSegmentsOrNull()),
            _ => frame.FrameSegment
        };
}
