using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.Markers;
using TelreRex.Enterprise.Domain.Shared.Analytics;

namespace TelreRex.Client.SDK;

/// <summary>
/// Person groups collected from all sources.
/// </summary>
public interface IPersonGroupService
{
    Task<IReadOnlyList<GroupList>> GetAllGroupsAsync(CancellationToken cancellationToken);
}
