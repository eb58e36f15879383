using System;

namespace TelreRex.Archive
{
	/// <summary>
	/// Uses the same bit values as the matching members of MiscMask.
	/// </summary>
	[Flags]
	public enum PlayerMiscMask : byte
	{
		None = 0, //порезан до 1 байта (беззнакового значения)
		UserMessage = 0x02,
		UserAction = 0x04,
		Log = 0x08
	}
}
