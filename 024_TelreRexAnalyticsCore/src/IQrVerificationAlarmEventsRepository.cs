/*
 * Declares async reads of stored QR verification alarm events: finding their ids by request,
 * finding them by their cause events, or getting them in full.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public interface IQrVerificationAlarmEventsRepository
{
    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<Guid>> FindEventsAsync(
        FindQrVerificationAlarmEventsRequest findEventsRequest,
        CancellationToken cancellationToken);

    /// <summary>
    /// Looks up alarm events through the events that caused them, and returns stored events rather
    /// than ids.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<StoredQrVerificationCodeAlarmEvent>> FindEventsByCauseEventAsync(
        FindQrVerificationAlarmEventsByCauseEventsRequest request,
        CancellationToken cancellationToken);

    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<StoredQrVerificationCodeAlarmEvent>> GetEventsAsync(
        GetQrVerificationAlarmEventsRequest getCodesRequest,
        CancellationToken cancellationToken);
}
