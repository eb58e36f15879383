/*
 * Per-channel realtime filter with one bit per feed: bits 0 to 2 are main video, 3 to 5 substream
 * video, 6 audio and 7 events. For example, main key and delta frames plus audio give 1 + 2 + 64 =
 * 0x43.
 */
using System;

// ReSharper disable InconsistentNaming
#pragma warning disable CA1815 // Override equals and operator equals on value types
#pragma warning disable CA1069 // Enums values should not be duplicated

namespace TelreRex.Messaging
{
	[Flags]
	public enum RealtimeFilterChannelMode : byte
	{
		None = 0,

		MainVideoKeyFrames = 1 << 0,
		MainVideoDeltaFrames = 1 << 1,
		MainVideoKeyFramesOnlyAfterVideoAnalyticsEvent = 1 << 2,

		SubVideoKeyFrames = 1 << 3,
		SubVideoDeltaFrames = 1 << 4,
		SubVideoKeyFramesOnlyAfterVideoAnalyticsEvent = 1 << 5,

		Audio = 1 << 6,

		Events = 1 << 7,
	}
}
