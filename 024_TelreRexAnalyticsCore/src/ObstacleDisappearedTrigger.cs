/*
 * Fires when a frame contains any ObstacleDisappearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class ObstacleDisappearedTrigger : AnalyticsEventTrigger<ObstacleDisappearedEvent>
    {
    }
}
