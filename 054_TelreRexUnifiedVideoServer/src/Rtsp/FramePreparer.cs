/*
 * Turns a received RTSP video frame into a byte segment by choosing the preparer for its codec
 * (JPEG, H.264 or H.265). One shared static preparer serves each codec, and any other frame type
 * throws NotSupportedException.
 */
using System;

using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;

namespace TelreRex.UnifiedVideoServer.Rtsp;

static class FramePreparer
{
	static readonly VideoFramePreparer JpegPreparer = new JpegFramePreparer();
	static readonly VideoFramePreparer H264Preparer = new H264FramePreparer();
	static readonly VideoFramePreparer H265Preparer = new H265FramePreparer();

	internal static ArraySegment<byte> Make(RawFrame frame)
	{
		switch (frame)
		{
			case RawJpegFrame jpeg:
				return JpegPreparer.Prepare(jpeg);
			case RawH264Frame h264:
				return H264Preparer.Prepare(h264);
			case RawH265Frame h265:
				return H265Preparer.Prepare(h265);
			default:
				throw new NotSupportedException();
		}
	}
}
