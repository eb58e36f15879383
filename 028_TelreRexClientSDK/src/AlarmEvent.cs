namespace TelreRex.Client.SDK;

/// <summary>
/// An alarm that a condition of the analytics server raised on another event (CauseEventID).
/// </summary>
public abstract class AlarmEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public string CauseEventID { get; set; }
}
