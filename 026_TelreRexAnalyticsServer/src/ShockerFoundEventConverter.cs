/*
 * Turns a shocker-found analytics event into the matching client event, keeping both markers and
 * the item confidence as an integer.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.ShockerFoundEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.ShockerFoundEvent;


namespace TelreRex.AnalyticsServer;


internal class ShockerFoundEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.ShockerFoundEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;

    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // GetValueOrDefault replaces a null item confidence with 0 before the int cast, so the
        // client sees 0 for both a missing and a zero value.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ItemConfidence = (int)ev.ItemConfidence.GetValueOrDefault()
        };
    }
}
