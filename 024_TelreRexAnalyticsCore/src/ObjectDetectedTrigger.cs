/*
 * Fires when a frame contains any ObjectAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class ObjectDetectedTrigger : AnalyticsEventTrigger<ObjectAppearedEvent>
    {
    }
}
