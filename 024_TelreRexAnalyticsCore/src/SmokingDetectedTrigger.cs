/*
 * Fires when a frame contains any SmokingDetectedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class SmokingDetectedTrigger : AnalyticsEventTrigger<SmokingDetectedEvent>
    {
}
}
