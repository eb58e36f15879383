/*
 * A parking group tests whether a parking id matches it, gives its own id, and picks its server
 * from a parking service.
 */
namespace TelreRex.Client.SDK;

public interface IParkingGroup
{
    bool Matches(string parkingID);
    IParking GetServer(IParkingService parkingService);
    string GetID();
}
