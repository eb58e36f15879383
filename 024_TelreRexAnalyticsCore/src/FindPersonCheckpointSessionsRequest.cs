namespace TelreRex.Analytics.Core;

/// <summary>
/// The sessions in a status (All: any) that started within Start and End, on a channel, of a
/// schedule; what is not given is not filtered on.
/// </summary>
public sealed class FindPersonCheckpointSessionsRequest(SessionStatus status)
{
    public SessionStatus Status { get; } = status;

    public string Channel { get; init; }

    public DateTime? Start { get; init; }

    public DateTime? End { get; init; }

    public Guid? ScheduleId { get; init; }
}
