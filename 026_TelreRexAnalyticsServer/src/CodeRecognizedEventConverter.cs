/*
 * Maps an analytics code-recognition result onto one of three client event subtypes: not found,
 * recognized with text, or unrecognized. A private factory picks the subtype from the event's
 * flags. Convert then sets Confidence on whichever subtype was built.
 */
using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class CodeRecognizedEventConverter : EventConverter<AnalyticsSDK.CodeRecognizedEvent, ClientSDK.CodeRecognitionEvent> {
    public override AnalyticsSDK.EventType EventType { get; } = AnalyticsSDK.EventType.CodeRecognized;
    public override EventFilterType FilterType { get; } = EventFilterType.Scene;

    public override ClientSDK.CodeRecognitionEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.CodeRecognizedEvent ev) {
        var dstEvent = CreateEvent(source, originalSource, ev);
        // Confidence is set through the shared CodeRecognitionEvent base type after the factory
        // returns. Because of that, every subtype gets it, including CodeNotFoundEvent.
        dstEvent.Confidence = ev.Confidence;

        return dstEvent;
    }

    private static ClientSDK.CodeRecognitionEvent CreateEvent(ClientSDK.Marker source,
                                                              ClientSDK.Marker originalSource,
                                                              AnalyticsSDK.CodeRecognizedEvent ev) {
        // IsNotFound is tested first and wins over IsRecognized. An event with both flags set
        // becomes CodeNotFoundEvent and carries no Text.
        if (ev.IsNotFound) {
            return new ClientSDK.CodeNotFoundEvent(source, originalSource);
        }

        ClientSDK.CodeRecognitionEvent dstEvent;
        // Only the recognized branch copies Text. The unrecognized subtype is built with just the
        // two markers.
        if (ev.IsRecognized) {
            dstEvent = new ClientSDK.CodeRecognizedEvent(source, originalSource) {
                Text = ev.Text
            };
        }
        else {
            dstEvent = new ClientSDK.CodeUnrecognizedEvent(source, originalSource);
        }

        return dstEvent;
    }
}
