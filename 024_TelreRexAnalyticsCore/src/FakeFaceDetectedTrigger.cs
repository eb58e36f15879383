/*
 * Fires when a frame contains any FakeFaceDetectedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class FakeFaceDetectedTrigger : AnalyticsEventTrigger<FakeFaceDetectedEvent>
    {
    }
}
