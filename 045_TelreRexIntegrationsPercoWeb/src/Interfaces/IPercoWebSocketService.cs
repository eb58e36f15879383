/*
 * Exposes the WebSocket state as a connection flag and a count of subscribed points.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IPercoWebSocketService
{
    int SubscribedPointsCount { get; }

    bool IsConnected { get; }
}
