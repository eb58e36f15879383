/*
 * Base for parking edit strategies that each apply one car trace modification. Every dependency is
 * captured once in the constructor, which rejects null references, so derived ExecuteAsync
 * implementations take no arguments and work from these protected properties.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public abstract class SingleParkingStrategy : IParkingEditStrategy
    {
        protected CarTraceModification Modification { get; }

        protected IParkingDatabase Database { get; }

        protected AuthorizedUser User { get; }

        protected IReadOnlyDictionary<int, ParkingSettings> Channels { get; }

        protected IChannelMarkerService MarkerService { get; }

        /// <summary>
        /// ExecuteAsync has no token parameter, so this token, stored as given at construction, is
        /// the only one available to derived classes.
        /// </summary>
        protected CancellationToken CancellationToken { get; }

        protected SingleParkingStrategy(CarTraceModification modification, IParkingDatabase database, AuthorizedUser user, IReadOnlyDictionary<int, ParkingSettings> channels, IChannelMarkerService markerService, CancellationToken cancellationToken)
        {
            Modification = modification ?? throw new ArgumentNullException(nameof(modification));
            Database = database ?? throw new ArgumentNullException(nameof(database));
            User = user ?? throw new ArgumentNullException(nameof(user));
            Channels = channels ?? throw new ArgumentNullException(nameof(channels));
            MarkerService = markerService ?? throw new ArgumentNullException(nameof(markerService));
            CancellationToken = cancellationToken;
        }

        public abstract Task<IReadOnlyList<ParkingEvent>> ExecuteAsync();
    }
}
