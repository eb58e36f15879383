/*
 * Turns a received RTSP video frame into one byte segment for decoding. H.264 and H.265 key frames
 * get their parameter-set bytes joined with the frame bytes. Other frames, and every JPEG frame,
 * pass through as their own segment.
 */
using TelreRex.Client.SDK.Helpers;
using RtspClientSharp.RawFrames.Video;
using System;

namespace TelreRex.UnifiedVideoServer.Rtsp
{
    abstract class VideoFramePreparer
    {
        public abstract ArraySegment<byte> Prepare(RawVideoFrame frame);
    }

    class H264FramePreparer : VideoFramePreparer
    {
        public override ArraySegment<byte> Prepare(RawVideoFrame frame)
        {
            if (frame is not RawH264IFrame iFrame)
                return frame.FrameSegment;

            // Joining the SPS/PPS bytes to each key frame lets decoding begin at any I-frame
            // without waiting for separate parameter sets.
            return iFrame.SpsPpsSegment.MergeWith(iFrame.FrameSegment);
        }
    }

    class H265FramePreparer : VideoFramePreparer
    {
        public override ArraySegment<byte> Prepare(RawVideoFrame frame)
        {
            if (frame is not RawH265IFrame iFrame)
                return frame.FrameSegment;

            return iFrame.ParametersBytesSegment.MergeWith(iFrame.FrameSegment);
        }
    }

    class JpegFramePreparer : VideoFramePreparer
    {
        public override ArraySegment<byte> Prepare(RawVideoFrame frame)
        {
            return frame.FrameSegment;
        }
    }
}
