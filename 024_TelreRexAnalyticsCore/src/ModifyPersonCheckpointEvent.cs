namespace TelreRex.Analytics.Core;

public sealed class ModifyPersonCheckpointEvent(PersonCheckpointEvent updatedEvent) : PersonCheckpointCommandSessionEvent
{
    public PersonCheckpointEvent UpdatedEvent { get; } = updatedEvent;
}
