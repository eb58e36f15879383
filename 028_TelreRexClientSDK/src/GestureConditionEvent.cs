using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

/// <summary>
/// A gesture condition was met: a person of its groups showed its Gesture.
/// </summary>
public class GestureConditionEvent(Marker channelMarker, Marker analyticsServerMarker)
	: CompoundEvent(channelMarker, analyticsServerMarker)
{
	public PersonGestureClassType Gesture { get; set; }
}
