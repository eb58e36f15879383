namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     Kind of a wagon whose number was recognized
/// </summary>
public enum WagonType
{
    Unknown,
    Cargo,
    Passenger
}
