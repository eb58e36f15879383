using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Client.SDK;

/// <summary>
///		Event of car forming alarm
/// </summary>
public class CarAlarmEvent(Marker channelMarker, Marker analyticsServerMarker) : AlarmEvent(channelMarker, analyticsServerMarker)
{
	/// <summary>
	///		Description of alarm condition
	/// </summary>
	public AlarmConditionDescription CarAlarmCondition { get; set; }

	/// <summary>
	///		Information about the processed car
	/// </summary>
	public CarProperties AlarmCar { get; set; } = null!;

	/// <summary>
	///		Groups of cars that triggered the alarm
	/// </summary>
	public IReadOnlyList<string> TriggeredCarGroups { get; set; } = [];

	/// <summary>
	///		Groups of channels that triggered the alarm
	/// </summary>
	public IReadOnlyList<string> TriggeredChannelsGroups { get; set; } = [];
}
