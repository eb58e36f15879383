/*
 * Maps a human-appeared analytics event to the client event of the same name, passing on only the
 * two markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.HumanAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.HumanAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class HumanDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.HumanAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// The incoming event is not read, so the client event holds the markers and nothing else.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
