/*
 * Fires when a frame contains any FaceHiddenEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class FaceHiddenTrigger : AnalyticsEventTrigger<FaceHiddenEvent>
    {
}
}
