using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

// The events of a person's state: temperature, fever, gestures and poses.

/// <summary>
/// A person's measured Temperature, with or without a face mask.
/// </summary>
public class TemperatureDetectedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public Temperature Temperature { get; set; }

	public bool HasFaceMask { get; set; }
}

/// <summary>
/// A person with fever.
/// </summary>
public class FeverDetectedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public Temperature Temperature { get; set; }

	public bool HasFaceMask { get; set; }
}

/// <summary>
/// A gesture that asks for a Reaction.
/// </summary>
public class GestureReactionEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public GestureReactionClassType Reaction { get; set; } = new NoReactionType();
}

public class PoseDetectedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public PoseDetectedClassType Pose { get; set; } = new PoseUndefinedDetectedClassType();

	public int PoseConfidence { get; set; }
}
