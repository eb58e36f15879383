/*
 * Turns a gun-found analytics event into the client event of the same name, keeping both markers
 * and the item confidence.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.GunFoundEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.GunFoundEvent;


namespace TelreRex.AnalyticsServer;


internal class GunFoundEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.GunFoundEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;

    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // GetValueOrDefault maps a null item confidence to 0 before the int cast, so missing and
        // zero values reach the client alike.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ItemConfidence = (int)ev.ItemConfidence.GetValueOrDefault()
        };
    }
}
