namespace TelreRex.Analytics.Core;

public sealed class StartSessionEvent(PersonCheckpointSessionEvent session) : PersonCheckpointCommandSessionEvent
{
    public PersonCheckpointSessionEvent Session { get; } = session;
}
