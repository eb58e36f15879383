/*
 * Converts a plate-not-found analytics event into a client car-detected event, letting a shared
 * plate helper fill it after the markers are set.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.LicensePlateNotFoundEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.CarDetectedEvent;

namespace TelreRex.AnalyticsServer;


internal class LicensePlateNotFoundEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.LicensePlateNotFound;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource, 
        CommonAnalyticsEvent ev)
    {
        // The client event has to exist before the helper call because the helper receives it;
        // this same instance is returned, so whatever the helper sets on it reaches the caller.
        ClientAnalyticsEvent clientEvent = new(source, originalSource);
        LicensePlateRecognitionEventConverters
            .ConvertLicensePlateRecognitionEvent(ev, clientEvent);
        return clientEvent;
    }
}
