namespace TelreRex.Analytics.Core;

/// <summary>
/// An operator's note on a person of a session.
/// </summary>
public sealed class ModifyPersonCheckpointEventRequest
{
    public Guid EventId { get; init; }

    public string Description { get; init; }

    public SDK.AbsenceReason AbsenceReason { get; init; }

    public DateTime ChangeTime { get; init; }
}
