/*
 * Fires when a frame contains any LicensePlateNumberNotFoundEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class CarDetectedTrigger : AnalyticsEventTrigger<LicensePlateNumberNotFoundEvent>
    {
    }
}
