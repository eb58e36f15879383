/*
 * Fires when a frame contains any PetAppearedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class PetDetectedTrigger : AnalyticsEventTrigger<PetAppearedEvent>
    {
    }
}
