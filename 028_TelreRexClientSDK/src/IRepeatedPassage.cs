/*
 * Takes trace id strings and returns a list of strings for recent repeated-passage events.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IRepeatedPassage
{
    Task<IReadOnlyList<string>> GetRecentRepeatedPassageEventsAsync(IEnumerable<string> idsTraces, CancellationToken cancellationToken);
}
