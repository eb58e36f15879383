/*
 * Maps an obstacle-appeared analytics event to the client event of the same name, passing on only
 * the two markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.ObstacleAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.ObstacleAppearedEvent;


namespace TelreRex.AnalyticsServer;


internal class ObstacleAppearedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.ObstacleAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// The incoming event is not read; the client event holds nothing but source and
    /// originalSource.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
