/*
 * Fires when a frame contains any FlashedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class FlashTrigger : AnalyticsEventTrigger<FlashedEvent>
    {
    }
}
