/*
 * Maps a pet-appeared analytics event to the client event of the same name, carrying only the two
 * markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.PetAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.PetAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class PetDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.PetAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// The analytics event goes unread, so the client event gets the markers alone.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
