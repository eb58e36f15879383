/*
 * Fires when a frame contains any WrongDirectionEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class WrongDirectionTrigger : AnalyticsEventTrigger<WrongDirectionEvent>
    {
    }
}
