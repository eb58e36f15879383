/*
 * Fires when a frame contains any HumanInDangerEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class HumanInDangerTrigger : AnalyticsEventTrigger<HumanInDangerEvent>
    {
}
}
