namespace TelreRex.Client.SDK;

/// <summary>
/// A number (of a car or a wagon) read by the analytics server, with the recognition's outcome.
/// </summary>
public abstract class NumberDetectedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker), IEditableEvent
{
	public string Number { get; set; }

	public int Confidence { get; set; }

	public MoveDirection Direction { get; set; } = Directions.Unknown;

	public RecognitionState State { get; set; }

	public bool WasEdited { get; set; }
}
