/*
 * Maps a weapon-appeared analytics event to the client event of the same name, carrying only the
 * two markers.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.WeaponAppearedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.WeaponAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class WeaponDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.WeaponAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    /// <summary>
    /// The incoming event is ignored, so anything it holds beyond the markers does not reach the
    /// client.
    /// </summary>
    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        return new ClientAnalyticsEvent(source, originalSource);
    }
}
