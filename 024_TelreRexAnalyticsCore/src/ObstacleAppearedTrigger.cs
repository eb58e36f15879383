/*
 * Fires when a frame contains any ObstacleAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class ObstacleAppearedTrigger : AnalyticsEventTrigger<ObstacleAppearedEvent>
    {
    }
}
