/*
 * Declares an asynchronous lookup that returns a to-do list's event-handling data for a list id
 * and server marker.
 */
using System.Threading.Tasks;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;

namespace TelreRex.EventHandling;

public interface IToDoListDictionaryService
{
    Task<ToDoListEventHandling> GetToDoListAsync(
        ToDoListId todoListId,
        Marker serverMarker);
}
