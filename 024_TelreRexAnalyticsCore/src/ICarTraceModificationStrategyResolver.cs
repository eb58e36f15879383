/*
 * Picks an IParkingEditStrategy for a CarTraceModification, given per-channel parking settings,
 * the marker service, the parking database, the user and a token.
 */
using System.Collections.Generic;
using System.Threading;

namespace TelreRex.Analytics.Core
{
    public interface ICarTraceModificationStrategyResolver
    {
        IParkingEditStrategy GetStrategy(CarTraceModification modification, IReadOnlyDictionary<int, ParkingSettings> channels, IChannelMarkerService markerService, IParkingDatabase database, AuthorizedUser user, CancellationToken cancellationToken);
    }
}
