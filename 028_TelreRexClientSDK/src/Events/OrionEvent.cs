namespace TelreRex.Client.SDK.Events;

/// <summary>
/// BaseClass for Orion Events
/// </summary>
public abstract class OrionEvent : MarkerEvent
{
	/// <summary>
	/// Ctor
	/// </summary>
	/// <param name="source">Marker that generates event</param>
	protected OrionEvent(Marker source) : base(source, source)
	{
	}
}
