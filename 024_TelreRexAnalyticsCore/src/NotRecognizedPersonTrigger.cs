/*
 * Fires when a frame contains any FaceNotIdentifiedEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class NotRecognizedPersonTrigger : AnalyticsEventTrigger<FaceNotIdentifiedEvent>
    {
    }
}
