/*
 * Opens the event-accept service and reads to-do lists, event handling history and the server time
 * offset. The first three calls report failures through an onError callback.
 */
namespace TelreRex.Client.SDK;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHistoryApi;

public interface IEventHandlingService
{
    Task<IEventAcceptService> TryCreateEventAcceptService(Action<string> onError, CancellationToken cancellationToken);
    Task<IReadOnlyList<string>> TryGetToDoList(ToDoListId? id, Action<string> onError, CancellationToken cancellationToken);
    Task<IEnumerable<HistoryActionBase>> TryGetHistory(HandlingEventId? id, Action<string> onError, CancellationToken cancellationToken);
    /// <summary>
    /// The only member here without an onError callback.
    /// </summary>
    Task<TimeSpan> TryGetTimeOffset(CancellationToken cancellationToken);
}
