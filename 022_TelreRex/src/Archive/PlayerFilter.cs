/*
 * Player stream bits that OR together; for example, Video plus Audio is 0x05.
 */
using System;

namespace TelreRex.Archive
{
	[Flags]
    public enum PlayerFilter : byte
    {
	    None = 0,
	    Video = 0x01,		// 0b0000001
	    VideoAlarmOnly = 0x02, // 0b0000010
	    Audio = 0x04,       // 0b0000100
	    AnalyticsText = 0x08,	// 0b0001000
	    AnalyticsVideo = 0x10	// 0b0010000
	}
}
