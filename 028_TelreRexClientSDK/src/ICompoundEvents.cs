/*
 * Queries one server's compound events: search them, fetch the matching gesture-condition events,
 * and list the gesture conditions.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

public interface ICompoundEvents
{
    Task<FindCompoundEventsResponse> FindCompoundEventsAsync(FindCompoundEventsRequest request, CancellationToken cancellationToken);
    Task<IReadOnlyList<GestureConditionEvent>> GetCompoundEventsAsync(GetCompoundEventsRequest request, CancellationToken cancellationToken);
    /// <summary>
    /// withDeleted asks for deleted conditions as well as current ones.
    /// </summary>
    Task<IReadOnlyList<GestureCondition>> GetConditionsAsync(bool withDeleted, CancellationToken cancellationToken);
}
