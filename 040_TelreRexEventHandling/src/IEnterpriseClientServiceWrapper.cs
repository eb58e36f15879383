using TelreRex.Client.SDK;

namespace TelreRex.EventHandling;

using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHistoryApi;

/// <summary>
/// The enterprise calls that the event-handling widget makes: the real service when the client runs
/// with an enterprise server (<see cref="EnterpriseClientServiceWrapper"/>), else the stub.
/// </summary>
public interface IEnterpriseClientServiceWrapper {
    event Action<IEnterpriseConnectionWatcher, bool> IsConnectedChanged;

    bool IsConnected { get; }

    Task<IEventAcceptService?> TryCreateEventAcceptService(Action<string> onError, CancellationToken cancellationToken);

    Task<IReadOnlyList<string>> TryGetToDoList(ToDoListId? id, Action<string> onError, CancellationToken cancellationToken);

    Task<IEnumerable<HistoryActionBase>> TryGetHistory(HandlingEventId? id, Action<string> onError,
        CancellationToken cancellationToken);

    Task<TimeSpan> TryGetTimeOffset(CancellationToken cancellationToken);
}
