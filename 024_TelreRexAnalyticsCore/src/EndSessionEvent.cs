namespace TelreRex.Analytics.Core;

public sealed class EndSessionEvent(Guid sessionId) : PersonCheckpointCommandSessionEvent
{
    public Guid SessionId { get; } = sessionId;
}
