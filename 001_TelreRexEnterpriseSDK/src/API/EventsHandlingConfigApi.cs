using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Settings of alarm event handling: the to-do lists that tell an operator what to do.
/// </summary>
public class EventsHandlingConfigApi : BaseApi
{
    internal EventsHandlingConfigApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "EventsHandlingConfig")
    {
    }

    public Task<WebRequiredResult<ToDoList>> GetToDoListAsync(ToDoListId id, CancellationToken cancellationToken)
    {
        var uri = GetUri($"toDoLists/{id}");
        return _httpClientInternal.GetRequiredAsync<ToDoList>(uri, cancellationToken);
    }

    public record ToDoList(ToDoListId Id, string Name, IReadOnlyList<string> Actions);
}
