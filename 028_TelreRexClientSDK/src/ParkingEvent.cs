namespace TelreRex.Client.SDK;

/// <summary>
/// A car's stay on a parking: Enter is set from the entry, Exit once the car has left.
/// </summary>
public abstract class ParkingEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public string ParkingID { get; set; }

	public string Number { get; set; }

	public string Country { get; set; }

	public ParkingProperties Enter { get; set; }

	public ParkingProperties? Exit { get; set; }

	/// <summary>
	/// The server that keeps the event.
	/// </summary>
	public Marker ServerMarker => OriginalSource;
}

public class ParkingEnterEvent(Marker channelMarker, Marker analyticsServerMarker)
	: ParkingEvent(channelMarker, analyticsServerMarker);

public class ParkingExitEvent(Marker channelMarker, Marker analyticsServerMarker)
	: ParkingEvent(channelMarker, analyticsServerMarker);
