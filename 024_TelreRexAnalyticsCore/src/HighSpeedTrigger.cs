/*
 * Fires when a frame contains any HighSpeedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class HighSpeedTrigger : AnalyticsEventTrigger<HighSpeedEvent>
    {
}
}
