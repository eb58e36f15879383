namespace TelreRex.Client.SDK;

/// <summary>
/// Too few or too many objects in a zone: Count of them, drawn in Color (ARGB) as Shape, of
/// ObjectWeight when the detector weighs them.
/// </summary>
public abstract class FigureEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int Count { get; set; }

	public uint? Color { get; set; }

	public ShapeType Shape { get; set; } = ShapeTypes.Nothing;

	public float? ObjectWeight { get; set; }
}
