/*
 * Async store for recognized code events. FindEventsAsync returns ids only, GetEventsAsync returns
 * full StoredCodeRecognizedEvent records, and ModifyCodeEventAsync returns a single such record.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface ICodeRepository
    {
        Task<IReadOnlyList<StoredCodeRecognizedEvent>> GetEventsAsync(GetCodeEventsRequest getCodesRequest, CancellationToken cancellationToken);

        Task<StoredCodeRecognizedEvent> ModifyCodeEventAsync(ModifyCodeEventRequest modifyRequest, CancellationToken cancellationToken);

        Task<IReadOnlyList<Guid>> FindEventsAsync(FindCodeEventsRequest findEventsRequest, CancellationToken cancellationToken);
    }
}
