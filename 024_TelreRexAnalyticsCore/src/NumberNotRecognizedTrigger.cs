/*
 * Fires when a frame contains any LicensePlateNotRecognizedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class NumberNotRecognizedTrigger : AnalyticsEventTrigger<LicensePlateNotRecognizedEvent>
    {
    }
}
