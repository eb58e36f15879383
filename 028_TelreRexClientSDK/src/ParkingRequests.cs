namespace TelreRex.Client.SDK;

// The requests and the response of IParking.

/// <summary>
/// Parking events between StartTime and EndTime, of the given parkings, numbers and country; the
/// first Count of them, newest first when OrderByDescending.
/// </summary>
public class FindParkingEventsRequest
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public IReadOnlyList<string> Parkings { get; set; }

    public IReadOnlyList<string> Numbers { get; set; }

    public string Country { get; set; }

    public int? Count { get; set; }

    public bool OrderByDescending { get; set; }
}

public class GetParkingEventsRequest(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids;
}

/// <summary>
/// The cars now on the given parkings (all when Parkings is null).
/// </summary>
public class GetActiveParkingRequest
{
    public IReadOnlyList<string> Parkings { get; set; }
}

public class LastParkingRecognitionRequest(int count)
{
    public int Count { get; } = count;
}

/// <summary>
/// A car that enters ParkingID at Time, seen by Channel.
/// </summary>
public class OpenParkingTicketRequest(CarNumber carNumber, DateTime time, string parkingID, IServerChannel channel) : ChangeParkingRequest
{
    /// <summary>
    /// Goes to the active parking server that has the parking ParkingID.
    /// </summary>
    public override async Task<ParkingEvent> ModifyAsync(IParkingService parkingService, CancellationToken cancellationToken)
    {
        foreach (var parking in parkingService.GetAllActive())
        {
            var groups = await parking.GetParkingGroupsAsync(cancellationToken).ConfigureAwait(false);
            if (groups.Any(x => x.Matches(ParkingID)))
                return await parking.AddCarAsync(this, cancellationToken).ConfigureAwait(false);
        }
        throw new AnalyticsException($"No parking server holds the parking {ParkingID}.");
    }

    public CarNumber CarNumber { get; } = carNumber;

    public DateTime Time { get; } = time;

    public string ParkingID { get; } = parkingID;

    public IServerChannel Channel { get; } = channel;
}

/// <summary>
/// The car of the parking event ID (kept on ServerMarker) leaves at Time, seen by Channel.
/// </summary>
public class CloseParkingTicketRequest(string id, Marker serverMarker, DateTime time, IServerChannel channel) : ChangeParkingRequest
{
    public override Task<ParkingEvent> ModifyAsync(IParkingService parkingService, CancellationToken cancellationToken)
        => (parkingService.TryGetParking(ServerMarker) ?? throw new AnalyticsException($"No parking server {ServerMarker}."))
            .DropCarAsync(this, cancellationToken);

    public string ID { get; } = id;

    public Marker ServerMarker { get; } = serverMarker;

    public DateTime Time { get; } = time;

    public IServerChannel Channel { get; } = channel;
}

/// <summary>
/// Every car on the parkings Groups leaves at ExitTime.
/// </summary>
public class CloseAllParkingRequest(DateTime exitTime, IReadOnlyList<string> groups)
{
    public DateTime ExitTime { get; } = exitTime;

    public IReadOnlyList<string> Groups { get; } = groups;
}

public class ParkingAppearanceResponse(IReadOnlyList<ParkingEvent> appearances)
{
    public IReadOnlyList<ParkingEvent> Appearances { get; } = appearances;
}
