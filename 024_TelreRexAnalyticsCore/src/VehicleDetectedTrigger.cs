/*
 * Fires when a frame contains any VehicleAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class VehicleDetectedTrigger : AnalyticsEventTrigger<VehicleAppearedEvent>
    {
    }
}
