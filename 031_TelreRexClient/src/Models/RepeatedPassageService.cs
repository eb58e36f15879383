/*
 * Queries every server that has repeated-passage analytics for recent events matching the given
 * trace IDs. The queries run concurrently, and their string results are merged into one flat
 * array; servers without those analytics are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class RepeatedPassageService : IRepeatedPassageService
    {
        private IServerProvider ServerProvider { get; }
        public RepeatedPassageService(IServerProvider serverProvider)
        {
            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        }

        public async Task<IReadOnlyList<string>> GetRecentRepeatedPassageEventsAsync(IEnumerable<string> idsTraces, CancellationToken cancellationToken)
        {
            // The same ID sequence is passed to every server. WhenAll faults if any query faults,
            // so one failing server fails the whole call.
            var thereList = await Task.WhenAll(
                    ServerProvider.Servers
                        .Select(x => x.Analytics?.RepeatedPassage)
                        .Where(x => x != null)
                        .Select(x => x!.GetRecentRepeatedPassageEventsAsync(idsTraces, cancellationToken)))
                .ConfigureAwait(false);
            return thereList
                .SelectMany(x => x)
                .ToArray();
        }
    }
}
