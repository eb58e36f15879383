/*
 * Fires when a frame contains any MaxObjectViolatedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class MaxObjectViolatedTrigger : AnalyticsEventTrigger<MaxObjectViolatedEvent>
    {
    }
}
