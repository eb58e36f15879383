/*
 * Maps a passage-exceeded analytics event onto its client counterpart, copying the pass count,
 * trace ID, repeated-passage flag, timestamp and ID beside the markers. It derives from
 * ServiceEventConverter.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.PassageExceededEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.PassageExceededEvent;

namespace TelreRex.AnalyticsServer;


internal class PassageExceededEventConverter
    : ServiceEventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LicensePlateRecognition;
    public override EventFilterType FilterType => EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source,
        Marker originalSource, CommonAnalyticsEvent ev)
    {
        // The three passage fields are set in the initializer, while Timestamp and ID are assigned
        // afterwards as plain statements, so they replace whatever the constructor may have put
        // there.
        ClientAnalyticsEvent clientEvent = new(source, originalSource)
        {
            PassesCount = ev.PassesCount,
            TraceId = ev.TraceId,
            IsRepeatedPassage = ev.IsRepeatedPassage
        };

        clientEvent.Timestamp = ev.Timestamp;
        clientEvent.ID = ev.ID;

        return clientEvent;
    }
}
