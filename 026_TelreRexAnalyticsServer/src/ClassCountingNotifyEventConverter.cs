/*
 * Turns an analytics-side ClassCountingNotifyEvent into the client event on the given markers. It
 * copies Value, TrackingTime and EventId, and adds a SourceMarker derived from the original
 * source.
 */
using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class ClassCountingNotifyEventConverter : EventConverter<AnalyticsSDK.ClassCountingNotifyEvent, ClientSDK.ClassCountingNotifyEvent> {
    public override AnalyticsSDK.EventType EventType { get; } = AnalyticsSDK.EventType.ClassCountingNotify;
    public override EventFilterType FilterType { get; } = EventFilterType.Scene;

    public override ClientSDK.ClassCountingNotifyEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.ClassCountingNotifyEvent ev) {
        // SourceMarker comes from Marker.ForCamera, given originalSource and ev.SourceId. It
        // therefore differs from the source marker passed to the constructor.
        return new ClientSDK.ClassCountingNotifyEvent(source, originalSource) {
            Value = ev.Value,
            TrackingTime = ev.TrackingTime,
            EventId = ev.EventId,
            SourceMarker = ClientSDK.Marker.ForCamera(originalSource, ev.SourceId)
        };
    }
}
