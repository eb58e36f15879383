/*
 * Fires when a frame contains any LowSpeedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class LowSpeedTrigger : AnalyticsEventTrigger<LowSpeedEvent>
    {
    }
}
