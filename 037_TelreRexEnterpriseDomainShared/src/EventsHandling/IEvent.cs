namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     Marker for everything that may start the handling of an event (an analytics event, a timer)
/// </summary>
public interface IEvent;
