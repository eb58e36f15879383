namespace TelreRex.Analytics.Core;

/// <summary>
/// One run of a person-checkpoint schedule on its channel, with the persons seen in it.
/// </summary>
public sealed class PersonCheckpointSessionEvent
{
    public Guid ID { get; init; }

    public Guid ScheduleID { get; init; }

    public ChannelMarker Channel { get; init; }

    public DateTime StartTime { get; init; }

    public DateTime EndTime { get; init; }

    public SessionStatus Status { get; init; }

    public IReadOnlyList<PersonCheckpointEvent> Events { get; init; } = Array.Empty<PersonCheckpointEvent>();
}
