/*
 * Tries to show a channel on a monitor, returning an IDisposable through the out parameter.
 */
namespace TelreRex.Client.SDK;

public interface IVirtualViewsService {
    bool TryShowChannel(IServerChannel channel, int monitorId, out IDisposable? disposable);
}
