/*
 * Record query detail bits; asking for both gives 0x03.
 */
using System;

namespace TelreRex.Archive
{
	[Flags]
	public enum RecordsDetalization
	{
		TimeIntervals = 0x01,
		DaysList = 0x02
	}
}
