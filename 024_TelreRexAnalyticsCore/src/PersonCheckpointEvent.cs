namespace TelreRex.Analytics.Core;

/// <summary>
/// A person seen in a checkpoint session, and what an operator noted about it.
/// </summary>
public sealed class PersonCheckpointEvent
{
    public Guid ID { get; init; }

    public Guid SessionId { get; init; }

    public Guid TraceId { get; init; }

    public Guid PersonId { get; init; }

    public string Description { get; init; }

    public SDK.AbsenceReason AbsenceReason { get; init; }

    public DateTime RecognitionTime { get; init; }

    public DateTime LastDateChange { get; init; }

    public bool Processed { get; init; }
}
