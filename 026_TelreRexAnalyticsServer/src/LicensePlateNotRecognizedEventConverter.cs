/*
 * Converts a plate-not-recognized analytics event into a client car-number-unrecognized event,
 * using the shared plate helper that the other two plate converters also call.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.LicensePlateNotRecognizedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.CarNumberUnrecognizedEvent;

namespace TelreRex.AnalyticsServer;


internal class LicensePlateNotRecognizedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.LicensePlateNotRecognized;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // The event is built from the markers first and then handed, with the source event, to the
        // helper; the returned object is that same instance.
        ClientAnalyticsEvent clientEvent = new(source, originalSource);
        LicensePlateRecognitionEventConverters
            .ConvertLicensePlateRecognitionEvent(ev, clientEvent);
        return clientEvent;
    }
}
