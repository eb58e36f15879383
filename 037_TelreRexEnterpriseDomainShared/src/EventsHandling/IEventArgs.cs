namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     Data of an event, stamped with the time it happened
/// </summary>
public interface IEventArgs
{
    DateTime Timestamp { get; }
}
