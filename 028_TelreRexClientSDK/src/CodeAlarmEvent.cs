using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Client.SDK;

/// <summary>
///		Event of security code forming alarm
/// </summary>
public class CodeAlarmEvent(Marker channelMarker, Marker analyticsServerMarker) : AlarmEvent(channelMarker, analyticsServerMarker)
{
	/// <summary>
	///		Description of alarm condition
	/// </summary>
	public AlarmConditionDescription CodeAlarmCondition { get; set; }

	/// <summary>
	///		Information about the processed security code
	/// </summary>
	public AlarmCodeDescription AlarmCode { get; set; } = null!;

	/// <summary>
	///		Groups of security codes that triggered the alarm
	/// </summary>
	public IReadOnlyList<string> TriggeredCodesGroups { get; set; } = [];

	/// <summary>
	///		Groups of channels that triggered the alarm
	/// </summary>
	public IReadOnlyList<string> TriggeredChannelsGroups { get; set; } = [];
}
