/*
 * Fires when a frame contains any SmokeDetectedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class SmokeDetectedTrigger : AnalyticsEventTrigger<SmokeDetectedEvent>
    {
    }
}
