/*
 * Maps an obstacle-disappeared analytics event to the matching client event, carrying only the two
 * markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.ObstacleDisappearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.ObstacleDisappearedEvent;


namespace TelreRex.AnalyticsServer;


internal class ObstacleDisappearedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.ObstacleDisappeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// Only the markers pass through, so any field on the analytics event is left behind.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
