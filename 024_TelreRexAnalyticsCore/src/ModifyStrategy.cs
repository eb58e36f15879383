/*
 * Builds the edit strategy for a car trace modification. An add strategy and a remove strategy are
 * created over the same modification, database, user, channel snapshot, marker service and
 * cancellation token, and the two are then combined into one FullParkingStrategy.
 */
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace TelreRex.Analytics.Core
{
    public class ModifyStrategy : ICarTraceModificationStrategyResolver
    {
        public IParkingEditStrategy GetStrategy(CarTraceModification modification, IReadOnlyDictionary<int, ParkingSettings> channels, IChannelMarkerService markerService, IParkingDatabase database, AuthorizedUser user, CancellationToken cancellationToken)
        {
            var addStrategy = new AddParkingStrategy(modification, database, user, channels, markerService, cancellationToken);
            var removeStrategy = new RemoveParkingStrategy(modification, database, user, channels, markerService, cancellationToken);

            return new FullParkingStrategy(addStrategy, removeStrategy);
        }
    }
}
