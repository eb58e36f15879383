/*
 * Operator workflow for enterprise events. Stream yields incoming event infos asynchronously. Each
 * event can then be captured, released, moved to a processing stage, or marked handled, false or
 * double. GetUnhandledEvents returns full event descriptions for a given time and count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Client.SDK;

public interface IEventAcceptService : IDisposable
{
    IAsyncEnumerable<IEventBaseInfo> Stream(int count, CancellationToken cancellationToken);
    Task<WebOperationResult> MarkEventAsFalse(HandlingEventId eventId, string comment, CancellationToken cancellationToken);
    Task<WebOperationResult> MarkEventAsDouble(HandlingEventId eventId, string comment, CancellationToken cancellationToken);
    /// <summary>
    /// CaptureEvent is the only state-changing call here that takes no comment argument.
    /// </summary>
    Task<WebOperationResult> CaptureEvent(HandlingEventId eventId, CancellationToken cancellationToken);
    Task<WebOperationResult> ReleaseEvent(HandlingEventId eventId, string comment, CancellationToken cancellationToken);
    Task<WebOperationResult> SetEventProcessingStage(HandlingEventId eventId, string comment, CancellationToken cancellationToken);
    Task<WebOperationResult> SetEventHandled(HandlingEventId eventId, string comment, CancellationToken cancellationToken);
    Task<WebRequiredResult<IReadOnlyList<EventFullDescription>>> GetUnhandledEvents(DateTime time, int count, CancellationToken cancellationToken);
}
