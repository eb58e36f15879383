namespace TelreRex.Client.SDK;

/// <summary>
/// The parking of the stays that belong to no parking group: it has no ID and no server.
/// </summary>
public sealed class DefaultParkingGroup : IParkingGroup
{
    public static DefaultParkingGroup Instance { get; } = new();

    private DefaultParkingGroup()
    {
    }

    public bool Matches(string parkingID) => string.IsNullOrEmpty(parkingID);

    public IParking GetServer(IParkingService parkingService) => null;

    public string GetID() => null;
}
