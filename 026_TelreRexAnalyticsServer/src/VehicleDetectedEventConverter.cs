/*
 * Maps a vehicle-appeared analytics event to the matching client event, passing on only the source
 * and original markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.VehicleAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.VehicleAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class VehicleDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.VehicleAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// No field of the incoming event is copied, so the client event holds the markers and nothing
    /// more.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
