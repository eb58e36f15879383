/*
 * Fires when a frame contains any BirdAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class BirdDetectedTrigger : AnalyticsEventTrigger<BirdAppearedEvent>
    {
    }
}
