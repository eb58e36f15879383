/*
 * Fires when a frame contains any FaceAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class FaceDetectedTrigger : AnalyticsEventTrigger<FaceAppearedEvent>
    {
    }
}
