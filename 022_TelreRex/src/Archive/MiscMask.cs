/*
 * 0x04 reads as both ComPortDevices and UserAction, and 0x02 as both UserMessage and
 * MotherboardAudio2.
 */
using System;

namespace TelreRex.Archive
{
	[Flags]
	internal enum MiscMask : byte
	{
		None = 0, //порезан до 1 байта (беззнакового значения)
		MotherboardAudio1 = 0x01,
		UserMessage = 0x02,
		ComPortDevices = 0x04,
		UserAction = 0x04,
		Log = 0x08,
		Analytics = 0x10,
		MotherboardAudio2 = 0x02
	}
}
