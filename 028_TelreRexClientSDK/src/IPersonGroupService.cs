/*
 * Fetches all person groups as a read-only list, asynchronously.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IPersonGroupService
{
    Task<IReadOnlyList<GroupList>> GetAllGroupsAsync(CancellationToken cancellationToken);
}
