namespace TelreRex.Client.SDK;

// The events of person checkpoints: a session of a checkpoint's schedule and the persons it expected.

/// <summary>
/// A person (PersonId) that a session expected: recognized at RecognitionTime, or absent with the
/// reason ReasonsAbsence and the operator's Description.
/// </summary>
public class PersonCheckpointEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public string PersonId { get; set; }

	public string TraceId { get; set; }

	public string Description { get; set; }

	public ReasonsAbsence ReasonsAbsence { get; set; }

	public DateTime LastDateChange { get; set; }

	public DateTime RecognitionTime { get; set; }

	public bool Processed { get; set; }
}

/// <summary>
/// One run of a checkpoint's schedule, from Start to End, with its persons.
/// </summary>
public class PersonCheckpointSessionEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public IReadOnlyList<PersonCheckpointEvent> Events { get; set; } = [];

	public DateTime Start { get; set; }

	public DateTime End { get; set; }

	public bool Processed { get; set; }
}

/// <summary>
/// A session began.
/// </summary>
public class StartPersonCheckpointEvent(Marker channelMarker, Marker analyticsServerMarker)
	: PersonCheckpointEventBase(channelMarker, analyticsServerMarker)
{
	public PersonCheckpointSessionEvent Event { get; set; }
}

/// <summary>
/// A session ended.
/// </summary>
public class StopPersonCheckpointEvent(Marker channelMarker, Marker analyticsServerMarker)
	: PersonCheckpointEventBase(channelMarker, analyticsServerMarker);

/// <summary>
/// A person's record of a session was changed.
/// </summary>
public class ModifyPersonCheckpointEvent(Marker channelMarker, Marker analyticsServerMarker)
	: PersonCheckpointEventBase(channelMarker, analyticsServerMarker)
{
	public PersonCheckpointEvent Event { get; set; }
}
