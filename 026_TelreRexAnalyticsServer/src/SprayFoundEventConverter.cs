/*
 * Turns a spray-found analytics event into the client event of the same name, keeping both markers
 * and the item confidence.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.SprayFoundEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.SprayFoundEvent;


namespace TelreRex.AnalyticsServer;


internal class SprayFoundEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.SprayFoundEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;

    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // A null item confidence becomes 0 through GetValueOrDefault, then the int cast fits it to
        // the client field.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ItemConfidence = (int)ev.ItemConfidence.GetValueOrDefault()
        };
    }
}
