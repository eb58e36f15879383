/*
 * Server-wide realtime filter bits: Log 0x01, UserAction 0x02, UserMessage 0x04, which differ from
 * PlayerMiscMask's values for the same names.
 */
using System;

// ReSharper disable InconsistentNaming
#pragma warning disable CA1815 // Override equals and operator equals on value types
#pragma warning disable CA1069 // Enums values should not be duplicated

namespace TelreRex.Messaging
{
	[Flags]
	public enum RealtimeFilterServerMode : byte
	{
		None = 0,
		Log = 1 << 0,
		UserAction = 1 << 1,
		UserMessage = 1 << 2
	}
}
