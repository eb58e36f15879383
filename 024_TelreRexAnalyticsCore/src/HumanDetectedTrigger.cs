/*
 * Fires when a frame contains any HumanAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class HumanDetectedTrigger : AnalyticsEventTrigger<HumanAppearedEvent>
    {
	}
}
