/*
 * Analytics event that adds a person identifier and group names, both defaulting to empty rather
 * than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Client.SDK;

public class FaceIdentifiedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public string PersonID { get; set; } = string.Empty;

	public IReadOnlyList<string> Groups { get; set; } = [];
}
