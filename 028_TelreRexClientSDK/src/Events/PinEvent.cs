namespace TelreRex.Client.SDK.Events;

/// <summary>
/// BaseClass for Pin Events
/// </summary>
public abstract class PinEvent : MarkerEvent
{
	/// <summary>
	/// Ctor
	/// </summary>
	/// <param name="source">Marker that generates event</param>
	protected PinEvent(Marker source) : base(source, source)
	{
	}
}
