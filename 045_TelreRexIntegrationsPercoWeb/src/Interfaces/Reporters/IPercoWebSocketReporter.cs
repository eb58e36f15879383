/*
 * Receives the WebSocket lifecycle: connection, closing, errors, subscription setup, and each
 * verify request and confirmation.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IPercoWebSocketReporter : IPercoWebServerConnectionReporter, IUnknowExceptionReporter
{
    void WebSocketConnected(Uri uri);

    void WebSocketClosed(string reason);

    void WebSocketError(string error);

    void SubscriptionSetupCompleted(int templatesCount, int pointsCount);

    /// <summary>
    /// Receives the point that was skipped and the reason as text.
    /// </summary>
    void SubscriptionSkipped(uint pointId, string reason);

    void VerifyRequestReceived(uint pointId, uint userId, string text);

    /// <summary>
    /// Reports the decision and its elapsed time in seconds for a point and user.
    /// </summary>
    void VerifyConfirmSent(uint pointId, uint userId, bool allow, double elapsedSeconds);

    /// <summary>
    /// Receives a verify request whose point is not known.
    /// </summary>
    void VerifyRequestUnknownPoint(uint pointId, uint userId);
}
