namespace TelreRex.Client.SDK;

/// <summary>
/// A parking (a group of places) on one analytics server.
/// </summary>
public class ParkingGroup : IParkingGroup, IAnalyticsEntity
{
    public ParkingGroup(string id, string name, Marker serverMarker)
    {
        ID = id;
        Name = name;
        ServerMarker = serverMarker;
    }

    public string ID { get; }

    public string Name { get; }

    public Marker ServerMarker { get; }

    public bool Matches(string parkingID) => ID == parkingID;

    public IParking GetServer(IParkingService parkingService) => parkingService.TryGetParking(ServerMarker);

    public string GetID() => ID;
}
