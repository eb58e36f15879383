/*
 * Bit flags in one byte that combine with bitwise OR; None means no bit is set.
 */
using System;

namespace TelreRex.Guardant.Domain;

[Flags]
public enum EnterpriseFeaturesMask : byte
{
	None = default,
	UserActionsLogging = 1 << 0,
	EventConfirmation = 1 << 1,
}
