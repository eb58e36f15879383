/*
 * Idle state: Open (0) or Closed (1).
 */
namespace TelreRex.Settings.Onvif
{
	public enum IdleState
	{
		Open,
		Closed
	}
}
