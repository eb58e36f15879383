/*
 * Fires when a frame contains any StockAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class StockDetectedTrigger : AnalyticsEventTrigger<StockAppearedEvent>
    {
}
}
