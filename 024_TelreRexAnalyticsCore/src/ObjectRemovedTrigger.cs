/*
 * Fires when a frame contains any ObjectRemovedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class ObjectRemovedTrigger : AnalyticsEventTrigger<ObjectRemovedEvent>
    {
    }
}
