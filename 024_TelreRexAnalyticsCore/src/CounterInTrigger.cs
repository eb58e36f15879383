/*
 * Fires when a frame contains any CounterInEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class CounterInTrigger : AnalyticsEventTrigger<CounterInEvent>
    {
}
}
