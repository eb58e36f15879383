/*
 * Declares storage for repeated car passages. It finds their ids from a car events request, and
 * applies a car trace modification that returns exceeded-passage events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public interface IRepeatedPassageRepository
{
    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<Guid>> GetRepeatedPassagesAsync(
        GetCarEventsRequest findNumberRequest,
        CancellationToken cancellationToken);

    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<PassageExceededEvent>> ModifyRepeatedPassageAsync(
        CarTraceModification modifyRequest,
        CancellationToken cancellationToken);
}
