/*
 * Looks up the parking analytics exposed by connected servers, either for one server found by
 * marker or for all servers at once. A null marker, an unknown server, or a server without
 * analytics or parking yields null, and such servers are skipped in the full list.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public sealed class ParkingService : IParkingService
    {
        /// <summary>
        /// Servers.
        /// </summary>
        private IServerProvider ServerProvider
        {
            get;
        }

        public ParkingService(IServerProvider serverProvider)
        {
            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        }

        public IParking? TryGetParking(Marker serverMarker)
        {
            if (serverMarker == null)
            {
                return null;
            }

            var server = ServerProvider.FindServer(serverMarker);
            return server?.Analytics?.Parking;
        }

        public IEnumerable<IParking> GetAllActive()
        {
            // Distinct drops repeats, judged by the parking type's own equality, when several
            // servers expose the same parking object.
            return ServerProvider.Servers
                .Select(x => x.Analytics?.Parking)
                .Where(x => x != null)
                .Select(x => x!)
                .Distinct();
        }
    }
}
