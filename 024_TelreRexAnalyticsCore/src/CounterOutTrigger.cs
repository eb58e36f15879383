/*
 * Fires when a frame contains any CounterOutEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class CounterOutTrigger : AnalyticsEventTrigger<CounterOutEvent>
    {
    }
}
