/*
 * Turns a knife-found analytics event into the matching client event, keeping both markers and the
 * item confidence.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.KnifeFoundEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.KnifeFoundEvent;


namespace TelreRex.AnalyticsServer;


internal class KnifeFoundEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.KnifeFoundEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;

    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // GetValueOrDefault supplies 0 when the item confidence is null, and the int cast fits it
        // to the client field, so absent and zero look the same.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ItemConfidence = (int)ev.ItemConfidence.GetValueOrDefault()
        };
    }
}
