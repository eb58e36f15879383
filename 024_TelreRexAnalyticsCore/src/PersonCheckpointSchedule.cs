namespace TelreRex.Analytics.Core;

/// <summary>
/// When a channel checks the persons of some groups: each scheduled day from Start to End (on the
/// channel's video server clock) a session runs on it.
/// </summary>
public sealed class PersonCheckpointSchedule
{
    public Guid Id { get; init; }

    public ChannelMarker Channel { get; init; }

    public IReadOnlyList<Guid> PersonGroupIds { get; init; } = Array.Empty<Guid>();

    public TimeSpan Start { get; init; }

    public TimeSpan End { get; init; }

    public DaysOfWeek DaysOfWeek { get; init; } = DaysOfWeek.All;

    /// <summary>
    /// How similar a face must be to count as the person, in percent.
    /// </summary>
    public int EqualityPercent { get; init; }

    /// <summary>
    /// The kind of event that the session's checks report.
    /// </summary>
    public string EventType { get; init; }

    public TimeSpan WaitingTime { get; init; }

    public TimeSpan ClosingTime { get; init; }

    public TimeSpan ExtraTime { get; init; }

    public bool IsDeleted { get; init; }
}
