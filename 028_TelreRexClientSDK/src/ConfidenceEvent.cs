namespace TelreRex.Client.SDK;

/// <summary>
/// An event found with Confidence percent: the codes, the QR codes, fire and smoke.
/// </summary>
public abstract class ConfidenceEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int Confidence { get; set; }
}
