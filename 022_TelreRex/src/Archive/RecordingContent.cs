/*
 * Bit flags for what a recording holds; All sets every bit (0xFF).
 */
using System;

namespace TelreRex.Archive
{
	[Flags]
	public enum RecordingContent : byte
	{
		None = 0x00,
		Misc = 0x01,
		Record = 0x02,
		Audio = 0x04,
		Motion = 0x08,
		Alarm = 0x10,
		All = 0xFF
	}
}
