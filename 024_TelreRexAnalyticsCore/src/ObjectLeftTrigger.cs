/*
 * Fires when a frame contains any ObjectLeftEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class ObjectLeftTrigger : AnalyticsEventTrigger<ObjectLeftEvent>
    {
    }
}
