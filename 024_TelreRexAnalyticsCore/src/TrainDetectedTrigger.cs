/*
 * Fires when a frame contains any TrainAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class TrainDetectedTrigger : AnalyticsEventTrigger<TrainAppearedEvent>
    {
    }
}
