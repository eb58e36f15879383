/*
 * Finds parking access for a server marker, or lists all active ones.
 */
using System.Collections.Generic;

namespace TelreRex.Client.SDK;

public interface IParkingService
{
    IParking TryGetParking(Marker serverMarker);
    IEnumerable<IParking> GetAllActive();
}
