/*
 * Timer period: every day is 0, and weekdays run from Sunday 1 to Saturday 7.
 */
namespace TelreRex.Settings.Automation
{
	public enum TimerEventPeriod
	{
		EachDay = 0x00,
		Monday = 0x02,
		Tuesday = 0x03,
		Wednesday = 0x04,
		Thursday = 0x05,
		Friday = 0x06,
		Saturday = 0x07,
		Sunday = 0x01,
	}
}
