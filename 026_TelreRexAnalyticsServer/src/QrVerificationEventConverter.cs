/*
 * Maps an analytics QR verification result onto a client subtype. A recognized event becomes
 * QrVerificationRecognizedEvent carrying the decoded Text; anything else becomes
 * QrVerificationUnrecognizedEvent.
 */
using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class QrVerificationEventConverter : EventConverter<AnalyticsSDK.QrVerificationEvent, ClientSDK.QrVerificationEvent> {
    public override AnalyticsSDK.EventType EventType { get; } = AnalyticsSDK.EventType.QrVerification;
    public override EventFilterType FilterType { get; } = EventFilterType.Scene;

    public override ClientSDK.QrVerificationEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.QrVerificationEvent ev) {
        // Convert adds no fields of its own. The result is exactly what the factory builds.
        return CreateEvent(source, originalSource, ev);
    }

    private static ClientSDK.QrVerificationEvent CreateEvent(ClientSDK.Marker source,
                                                             ClientSDK.Marker originalSource,
                                                             AnalyticsSDK.QrVerificationEvent ev) {
        ClientSDK.QrVerificationEvent dstEvent;
        // IsRecognized is the only flag tested. When it is false, Text is dropped and the
        // unrecognized subtype is returned.
        if (ev.IsRecognized) {
            dstEvent = new ClientSDK.QrVerificationRecognizedEvent(source, originalSource) {
                Text = ev.Text
            };
        }
        else {
            dstEvent = new ClientSDK.QrVerificationUnrecognizedEvent(source, originalSource);
        }

        return dstEvent;
    }
}
