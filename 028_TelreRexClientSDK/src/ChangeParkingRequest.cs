namespace TelreRex.Client.SDK;

/// <summary>
/// An operator's change of a parking: a car put in (OpenParkingTicketRequest) or taken out
/// (CloseParkingTicketRequest), sent to the parking server that holds it.
/// </summary>
public abstract class ChangeParkingRequest
{
    public abstract Task<ParkingEvent> ModifyAsync(IParkingService parkingService, CancellationToken cancellationToken);
}
