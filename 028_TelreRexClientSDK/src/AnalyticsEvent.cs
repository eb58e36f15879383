/*
 * Base for analytics events, built on MarkerEvent from a channel marker and an analytics server
 * marker, that adds the IAnalyticsEntity data as settable properties. ObjectClassType starts as an
 * UnclassifiedObjectType instance rather than null.
 */
using System.Drawing;
using Newtonsoft.Json;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

public abstract class AnalyticsEvent(Marker channelMarker, Marker analyticsServerMarker)
	: MarkerEvent(channelMarker, analyticsServerMarker), IAnalyticsEntity
{
	/// <inheritdoc/>
	public string ID { get; set; }
	
	/// <inheritdoc/>
	public bool IsTest { get; set; }

	/// <inheritdoc/>
	public RectangleF Region { get; set; }

	/// <inheritdoc/>
	public ObjectClassType ObjectClassType { get; set; } = new UnclassifiedObjectType();

	/// <inheritdoc/>
	public VideoMessage Frame { get; set; }

	/// <inheritdoc/>
	public VideoMessage Scene { get; set; }

	/// <inheritdoc/>
	public float? ClassConfidence { get; set; }
}
