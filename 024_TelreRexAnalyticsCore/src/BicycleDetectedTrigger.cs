/*
 * Fires when a frame contains any BicycleAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class BicycleDetectedTrigger : AnalyticsEventTrigger<BicycleAppearedEvent>
    {
    }
}
