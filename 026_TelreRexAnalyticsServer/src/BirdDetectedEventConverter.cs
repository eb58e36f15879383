/*
 * Maps a bird-appeared analytics event to the client event of the same name, carrying nothing but
 * the two markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.BirdAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.BirdAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class BirdDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.BirdAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// The analytics event is ignored, so any detail it holds is dropped at this step.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
