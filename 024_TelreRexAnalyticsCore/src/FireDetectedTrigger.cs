/*
 * Fires when a frame contains any FireDetectedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class FireDetectedTrigger : AnalyticsEventTrigger<FireDetectedEvent>
    {
    }
}
