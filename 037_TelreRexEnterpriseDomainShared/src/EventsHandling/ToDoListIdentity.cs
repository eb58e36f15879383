/*
 * Pairs a to-do list's typed id with a name.
 */
namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public sealed record ToDoListIdentity(
    ToDoListId Id,
    string Name);
