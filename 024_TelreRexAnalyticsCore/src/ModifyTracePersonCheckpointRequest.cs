namespace TelreRex.Analytics.Core;

/// <summary>
/// An identified face on the channel of a running session: the session is to count the person as
/// seen in that trace.
/// </summary>
public sealed class ModifyTracePersonCheckpointRequest(DateTime timestamp, int channelID) : InfoEventBase(timestamp, channelID)
{
    public Guid PersonId { get; init; }

    public Guid SessionId { get; init; }

    public Guid TraceId { get; init; }

    public DateTime ChangeTime { get; init; }
}
