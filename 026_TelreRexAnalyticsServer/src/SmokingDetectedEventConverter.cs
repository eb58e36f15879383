/*
 * Produces a client SmokingDetectedEvent for each analytics smoking detection, with filter type
 * Both.
 */
using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class SmokingDetectedEventConverter : EventConverter<AnalyticsSDK.SmokingDetectedEvent, ClientSDK.SmokingDetectedEvent> {
    public override AnalyticsSDK.EventType EventType { get; } = AnalyticsSDK.EventType.SmokingDetected;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;

    public override ClientSDK.SmokingDetectedEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.SmokingDetectedEvent ev) {
        // No fields are read from ev. The client event carries only the source and original-source
        // markers.
        return new ClientSDK.SmokingDetectedEvent(source, originalSource);
    }
}
