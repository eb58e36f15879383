/*
 * Maps a body-unsafe analytics event onto its client counterpart, keeping both markers and an
 * integer class confidence.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.BodyUnsafeEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.BodyUnsafeEvent;


namespace TelreRex.AnalyticsServer;


internal class BodyUnsafeEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.BodyUnsafeEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // When ClassConfidence is null, GetValueOrDefault yields 0 before the int cast, so the
        // client cannot tell an absent confidence from a zero one.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ClassConfidence = (int)ev.ClassConfidence.GetValueOrDefault(),
        };
    }
}
