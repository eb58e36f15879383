/*
 * Converts a plate-recognized analytics event into a client car-number-recognized event, reported
 * under the LicensePlateRecognition type and filled by the shared plate helper.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.LicensePlateRecognizedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.CarNumberRecognizedEvent;

namespace TelreRex.AnalyticsServer;


internal class LicensePlateRecognizedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.LicensePlateRecognition;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // Construction comes before the helper call because the helper is given this instance
        // along with the analytics event, and the same reference is then returned to the caller.
        ClientAnalyticsEvent clientEvent = new(source, originalSource);
        LicensePlateRecognitionEventConverters
            .ConvertLicensePlateRecognitionEvent(ev, clientEvent);
        return clientEvent;
    }
}
