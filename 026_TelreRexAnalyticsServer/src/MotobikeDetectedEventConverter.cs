/*
 * Maps a motobike-appeared analytics event to the client event of the same name, carrying only the
 * two markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.MotobikeAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.MotobikeAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class MotobikeDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MotobikeAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// Nothing is taken from the analytics event, so detail beyond the markers is dropped here.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
