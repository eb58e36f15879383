/*
 * Fires when a frame contains any LoudSoundDetectedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class LoudSoundDetectedTrigger : AnalyticsEventTrigger<LoudSoundDetectedEvent>
    {
}
}
