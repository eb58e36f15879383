/*
 * Converts an analytics wagon-number recognition into a client WagonNumberEvent subtype. The
 * subtype is chosen from the recognition State. Shared fields are filled only when a subtype
 * exists, and other states yield null for the caller to handle.
 */
using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class WagonNumberRecognizedEventConverter : EventConverter<AnalyticsSDK.WagonNumberRecognizedEvent, ClientSDK.WagonNumberEvent> {
    public override AnalyticsSDK.EventType EventType { get; } = AnalyticsSDK.EventType.WagonNumberRecognized;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;

    public override ClientSDK.WagonNumberEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.WagonNumberRecognizedEvent ev) {
        // A null here means the state was neither Recognized nor NotRecognized. Convert returns
        // null at once rather than filling fields.
        ClientSDK.WagonNumberEvent dstEvent = CreateEvent(source, originalSource, ev);
        if (dstEvent == null) {
            return null;
        }

        dstEvent.Confidence = ev.Confidence;
        // Direction, WagonType and State go through converter helpers rather than casts.
        // WasModified is copied into WasEdited.
        dstEvent.Direction = DirectionConverters.Convert(ev.Direction);
        dstEvent.Number = ev.Number;
        dstEvent.WagonType = TypeConverters.Convert(ev.WagonType);
        dstEvent.State = TypeConverters.Convert(ev.State);
        dstEvent.WasEdited = ev.WasModified;
        return dstEvent;
    }

    private static ClientSDK.WagonNumberEvent CreateEvent(ClientSDK.Marker source,
                                                          ClientSDK.Marker originalSource,
                                                          AnalyticsSDK.WagonNumberRecognizedEvent ev) {
        // Only two states produce an event: Recognized gives WagonNumberRecognizedEvent, and
        // NotRecognized gives WagonNumberUnrecognizedEvent.
        switch (ev.State) {
            case AnalyticsSDK.NumberRecognitionState.Recognized:
                return new ClientSDK.WagonNumberRecognizedEvent(source, originalSource);
            case AnalyticsSDK.NumberRecognitionState.NotRecognized:
                return new ClientSDK.WagonNumberUnrecognizedEvent(source, originalSource);
            // Any other NumberRecognitionState value, including ones added later, falls through to
            // null.
            default:
                return null;
        }
    }
}
