/*
 * Fires when a frame contains any NoFaceMaskEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class NoFaceMaskTrigger : AnalyticsEventTrigger<NoFaceMaskEvent>
    {
}
}
