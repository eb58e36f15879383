/*
 * Declares async finding, reading and changing of stored QR verification events, with results
 * marked non-null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public interface IQrVerification
{
    /// <summary>
    /// NotNull marks the returned Task as never null, and ItemNotNull marks its awaited result as
    /// never null, for JetBrains analysis.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<Guid>> FindEventsAsync(
        FindQrVerificationEventsRequest findEventsRequest,
        CancellationToken cancellationToken);

    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<StoredQRVerificationEvent>> GetEventsAsync(
        GetQrVerificationEventsRequest getCodesRequest,
        CancellationToken cancellationToken);

    [NotNull]
    [ItemNotNull]
    Task<StoredQRVerificationEvent> ModifyCodeEventAsync(
        ModifyQrVerificationEventRequest modifyRequest,
        CancellationToken cancellationToken);
}
