/*
 * Maps an airplane-appeared analytics event onto the client event of the same name, which carries
 * only the reporting marker and the original marker.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.AirplaneAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.AirplaneAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class AirplaneDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.AirplaneAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// The incoming event is never read here, so anything it holds beyond the markers does not
    /// reach the client.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
