/*
 * Maps a stock-appeared analytics event to the client event of the same name, passing on only the
 * two markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.StockAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.StockAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class StockDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.StockAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// Nothing is read from the incoming event; only source and originalSource reach the client.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
