/*
 * Stands in for the enterprise service when there is no connection. It always reports itself
 * disconnected and answers each request at once with a null, empty or zero result, without calling
 * anything or invoking onError.
 */
using TelreRex.Client.SDK;

namespace TelreRex.EventHandling;

using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHistoryApi;

using IEventHandlingService = Client.SDK.IEventHandlingService;

internal class EnterpriseClientServiceWrapperStub : IEnterpriseClientServiceWrapper {
    public event Action<IEnterpriseConnectionWatcher, bool>? IsConnectedChanged;
    public bool IsConnected => false;

    public Task<IEventAcceptService?> TryCreateEventAcceptService(Action<string> onError,
        CancellationToken cancellationToken) {
        // A null result means no accept service could be created, so callers of the wrapper must
        // handle null.
        return Task.FromResult<IEventAcceptService?>(null);
    }

    public Task<IReadOnlyList<string>> TryGetToDoList(ToDoListId? id, Action<string> onError,
        CancellationToken cancellationToken) {
        // Empty arrays rather than null let callers enumerate the result without a null check.
        return Task.FromResult<IReadOnlyList<string>>(Array.Empty<string>());
    }

    public Task<IEnumerable<HistoryActionBase>> TryGetHistory(HandlingEventId? id, Action<string> onError,
        CancellationToken cancellationToken) {
        return Task.FromResult<IEnumerable<HistoryActionBase>>(Array.Empty<HistoryActionBase>());
    }

    public Task<TimeSpan> TryGetTimeOffset(CancellationToken cancellationToken) {
        return Task.FromResult(TimeSpan.Zero);
    }

    protected virtual void OnIsConnectedChanged(IEnterpriseConnectionWatcher watcher, bool isConnected) {
        IsConnectedChanged?.Invoke(watcher, isConnected);
    }
}
