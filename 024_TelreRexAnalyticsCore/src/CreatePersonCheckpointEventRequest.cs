namespace TelreRex.Analytics.Core;

/// <summary>
/// Opens a session of a schedule at the given time (the video server's).
/// </summary>
public sealed class CreatePersonCheckpointEventRequest(DateTime startTime)
{
    public DateTime StartTime { get; } = startTime;

    public string Channel { get; init; }

    public IReadOnlyList<Guid> CheckpointGroupIds { get; init; } = Array.Empty<Guid>();

    public int EqualityPercent { get; init; }

    public string EventType { get; init; }

    public TimeSpan WaitingTime { get; init; }

    public TimeSpan ClosingTime { get; init; }

    public TimeSpan ExtraTime { get; init; }

    public PersonCheckpointSchedule Schedule { get; init; }

    public Guid ScheduleId { get; init; }
}
