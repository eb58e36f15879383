using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface ICodeAlarmEventsRepository
    {
        /// <summary>
        /// Gets events.
        /// </summary>
        /// <param name="getCodesRequest">Реквест с параметрами.</param>
        /// <param name="cancellationToken">Сигнал об отмене.</param>
        /// <returns>Объект для чтения результатов из репозитория.</returns>
        Task<IReadOnlyList<StoredCodeAlarmEvent>> GetEventsAsync(GetCodeAlarmEventsRequest getCodesRequest, CancellationToken cancellationToken);

        /// <summary>
        /// Returns identifiers only; the full events are loaded with GetEventsAsync.
        /// </summary>
        Task<IReadOnlyList<Guid>> FindEventsAsync(FindCodeAlarmEventsRequest findEventsRequest, CancellationToken cancellationToken);

        /// <summary>
        /// Looks up alarm events by the events that caused them.
        /// </summary>
        Task<IReadOnlyList<StoredCodeAlarmEvent>> FindEventsByCauseEventAsync(FindCodeAlarmEventsByCauseEventsRequest request, CancellationToken cancellationToken);
    }
}
