/*
 * Service-level counterpart with the same shape as IRepeatedPassage's query: a sequence of strings
 * in, a string list out.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IRepeatedPassageService
{
    Task<IReadOnlyList<string>> GetRecentRepeatedPassageEventsAsync(IEnumerable<string> enumerable, CancellationToken cancellationToken);
}
