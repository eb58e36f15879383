namespace TelreRex.Client.SDK;

/// <summary>
/// A class counting condition (ConditionId) was broken: Value objects were counted for
/// TrackingTime against the condition's ConditionValue; NotifyEvents are the counting events.
/// </summary>
public abstract class ClassCountingAlarmEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int Value { get; set; }

	public int ConditionValue { get; set; }

	public TimeSpan TrackingTime { get; set; }

	public IReadOnlyList<string> NotifyEvents { get; set; } = [];

	public string ConditionId { get; set; }
}

/// <summary>
/// More objects than the condition allows.
/// </summary>
public class ClassCountingHighAlarmEvent(Marker channelMarker, Marker analyticsServerMarker)
	: ClassCountingAlarmEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// Fewer objects than the condition asks for.
/// </summary>
public class ClassCountingLowAlarmEvent(Marker channelMarker, Marker analyticsServerMarker)
	: ClassCountingAlarmEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// A count of a channel (SourceMarker) that a condition follows.
/// </summary>
public class ClassCountingNotifyEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int Value { get; set; }

	public TimeSpan TrackingTime { get; set; }

	public string EventId { get; set; }

	public Marker SourceMarker { get; set; }
}
