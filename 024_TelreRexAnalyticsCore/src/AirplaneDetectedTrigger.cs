/*
 * Fires when a frame contains any AirplaneAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class AirplaneDetectedTrigger : AnalyticsEventTrigger<AirplaneAppearedEvent>
    {
    }
}
