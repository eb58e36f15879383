namespace TelreRex.Client.SDK.Events;

/// <summary>
/// BaseClass for ChannelEvents
/// </summary>
public abstract class ChannelSystemEvent : MarkerEvent
{
	/// <summary>
	/// Ctor
	/// </summary>
	/// <param name="source">Marker that generates event</param>
	protected ChannelSystemEvent(Marker source) : base(source, source)
	{
	}
}
