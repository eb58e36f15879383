/*
 * Maps a head-unsafe analytics event onto its client counterpart, carrying both markers and the
 * class confidence as an integer.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.HeadUnsafeEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.HeadUnsafeEvent;


namespace TelreRex.AnalyticsServer;


internal class HeadUnsafeEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.HeadUnsafeEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // A missing class confidence turns into 0 through GetValueOrDefault, then the value is
        // cast to int for the client field.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ClassConfidence = (int)ev.ClassConfidence.GetValueOrDefault(),
        };
    }
}
