/*
 * Fires when a frame contains any MotobikeAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class MotobikeDetectedTrigger : AnalyticsEventTrigger<MotobikeAppearedEvent>
    {
    }
}
