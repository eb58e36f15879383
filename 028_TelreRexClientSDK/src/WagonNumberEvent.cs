namespace TelreRex.Client.SDK;

/// <summary>
/// A wagon's number; WagonType is the type as the server names it.
/// </summary>
public abstract class WagonNumberEvent(Marker channelMarker, Marker analyticsServerMarker)
	: NumberDetectedEvent(channelMarker, analyticsServerMarker)
{
	public string WagonType { get; set; }
}

public class WagonNumberRecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: WagonNumberEvent(channelMarker, analyticsServerMarker);

public class WagonNumberUnrecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: WagonNumberEvent(channelMarker, analyticsServerMarker);
