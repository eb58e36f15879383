/*
 * Fires when a frame contains any DarkenedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class DarkenTrigger : AnalyticsEventTrigger<DarkenedEvent>
    {
	}
}
