namespace TelreRex.Client.SDK;

/// <summary>
/// The count of a class of objects (Value) passed the condition's bound, watched for TrackingTime.
/// </summary>
public abstract class ClassViolatedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int Value { get; set; }

	public TimeSpan TrackingTime { get; set; }
}
