namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public sealed record TriggerIdentity(
    TriggerId Id,
    string Name);
