/*
 * Detector notification transport: Disabled (0), UDP (1) or TCP (2).
 */
namespace TelreRex.IPCamsDesc
{
	internal enum DetectorNotification : int
	{
		Disabled,
		UDP,
		TCP
	}
}
