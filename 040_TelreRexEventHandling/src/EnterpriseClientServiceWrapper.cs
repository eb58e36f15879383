/*
 * Adapts an enterprise client service to the wrapper interface by passing each member straight
 * through to the one service given at construction. The connection flag and event use the
 * service's own state. Each Try method awaits the matching service call with the same arguments
 * and returns its result unchanged, so onError reporting and cancellation behave as the service
 * defines them.
 */
using TelreRex.Client.SDK;

namespace TelreRex.EventHandling;

using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHistoryApi;

/// <summary>
/// Forwards every call to one enterprise service object.
/// </summary>
internal class EnterpriseClientServiceWrapper : IEnterpriseClientServiceWrapper {
    private IEnterpriseClientService EnterpriseService { get; }

    /// <summary>
    /// Handlers are attached to and removed from the wrapped service itself, so they get its raised
    /// arguments directly and the wrapper keeps no handler list.
    /// </summary>
    public event Action<IEnterpriseConnectionWatcher, bool> IsConnectedChanged {
        add => EnterpriseService.IsConnectedChanged += value;
        remove => EnterpriseService.IsConnectedChanged -= value;
    }

    public bool IsConnected => EnterpriseService.IsConnected;

    /// <summary>
    /// Null is rejected here so that every later call can assume a service is present.
    /// </summary>
    public EnterpriseClientServiceWrapper(IEnterpriseClientService enterpriseService) {
        EnterpriseService = enterpriseService ?? throw new ArgumentNullException(nameof(enterpriseService));
    }

    public async Task<IEventAcceptService> TryCreateEventAcceptService(Action<string> onError,
        CancellationToken cancellationToken) {
        return await EnterpriseService.TryCreateEventAcceptService(onError, cancellationToken);
    }

    public async Task<IReadOnlyList<string>> TryGetToDoList(ToDoListId? id, Action<string> onError,
        CancellationToken cancellationToken) {
        return await EnterpriseService.TryGetToDoList(id, onError, cancellationToken);
    }

    public async Task<IEnumerable<HistoryActionBase>> TryGetHistory(HandlingEventId? id, Action<string> onError,
        CancellationToken cancellationToken) {
        // Only this call drops the captured context, so the code after it may resume on a
        // thread-pool thread.
        return await EnterpriseService.TryGetHistory(id, onError, cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<TimeSpan> TryGetTimeOffset(CancellationToken cancellationToken) {
        return await EnterpriseService.TryGetTimeOffset(cancellationToken);
    }
}
