/*
 * Maps a bicycle-appeared analytics event to the matching client event, passing on only the source
 * and original markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.BicycleAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.BicycleAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class BicycleDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.BicycleAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// No field of the incoming event is copied; the two markers are all the client event receives.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
