using System.Collections.Concurrent;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;

namespace TelreRex.EventHandling;

/// <summary>
/// Asks the enterprise server once for each to-do list and keeps the answer; a list that the server
/// does not give is asked for again next time.
/// </summary>
public class ToDoListDictionaryService : IToDoListDictionaryService
{
    private readonly ConcurrentDictionary<ToDoListId, ToDoListEventHandling> _toDoLists = new();

    private IEnterpriseClientServiceWrapper EnterpriseService { get; }

    public ToDoListDictionaryService(IEnterpriseClientServiceWrapper enterpriseService)
    {
        EnterpriseService = enterpriseService ?? throw new ArgumentNullException(nameof(enterpriseService));
    }

    public async Task<ToDoListEventHandling> GetToDoListAsync(ToDoListId todoListId, Marker serverMarker)
    {
        if (_toDoLists.TryGetValue(todoListId, out var toDoList))
        {
            return toDoList;
        }

        var actions = await EnterpriseService.TryGetToDoList(todoListId, _ => { }, CancellationToken.None);
        if (actions is null)
        {
            return null;
        }

        return _toDoLists.GetOrAdd(todoListId, new ToDoListEventHandling(todoListId.InternalId.ToString(), actions));
    }
}
