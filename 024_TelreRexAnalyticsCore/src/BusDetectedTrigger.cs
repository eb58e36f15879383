/*
 * Fires when a frame contains any BusAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class BusDetectedTrigger : AnalyticsEventTrigger<BusAppearedEvent>
    {
}
}
