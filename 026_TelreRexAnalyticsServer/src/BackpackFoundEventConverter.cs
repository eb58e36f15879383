/*
 * Turns a backpack-found analytics event into the client event of the same name, keeping both
 * markers and the item confidence.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.BackpackFoundEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.BackpackFoundEvent;


namespace TelreRex.AnalyticsServer;


internal class BackpackFoundEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.BackpackFoundEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;

    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // A null item confidence becomes 0 through GetValueOrDefault, and the result is then
        // narrowed to int, so a missing value and a real zero arrive identical.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ItemConfidence = (int)ev.ItemConfidence.GetValueOrDefault()
        };
    }
}
