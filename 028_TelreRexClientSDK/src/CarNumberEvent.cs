using System.Collections.Generic;

namespace TelreRex.Client.SDK;

/// <summary>
///		Number detected with car.
/// </summary>
public abstract class CarNumberEvent(Marker channelMarker, Marker analyticsServerMarker)
	: NumberDetectedEvent(channelMarker, analyticsServerMarker)
{
	/// <summary>
	///		Unique identifier for car
	/// </summary>
	public string CarID { get; set; }

	/// <summary>
	///		Name of car's country
	/// </summary>
	public string Country { get; set; }

	/// <inheritdoc/>
	public IReadOnlyList<string> Groups { get; set; } = [];
}
