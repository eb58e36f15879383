/*
 * Fires when a frame contains any DefocusedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class DefocusTrigger : AnalyticsEventTrigger<DefocusedEvent>
    {
    }
}
