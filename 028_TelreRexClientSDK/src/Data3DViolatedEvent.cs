namespace TelreRex.Client.SDK;

/// <summary>
/// A 3D camera measured a volume, area or height (Value) past its bound; Description is the value
/// with its unit.
/// </summary>
public abstract class Data3DViolatedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public float Value { get; set; }

	public string Description { get; set; }
}
