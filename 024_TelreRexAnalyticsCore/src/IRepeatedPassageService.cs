/*
 * Declares the repeated passage logic. It processes a channel's license plate events into repeated
 * passage info, finds repeated passage ids, and applies car trace modifications.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IRepeatedPassageService
{
    Task<RepeatedPassageInfo> ProcessAsync(
        int channelId,
        IEnumerable<LicensePlateRecognizedEvent> licensePlateEvents,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<Guid>> GetRepeatedPassagesAsync(
        GetCarEventsRequest getTracesRequest,
        CancellationToken cancellationToken);

    Task ProcessCarTraceModificationAsync(
        CarTraceModification modifyRequest, 
        CancellationToken cancellationToken);

    /// <summary>
    /// Raised with exceeded-passage events, the same type that the repository's modify call
    /// returns.
    /// </summary>
    event EventHandler<IReadOnlyList<PassageExceededEvent>> EditRepeated;
}
