using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>Описание интерфейса базы событий ,получаемых непосредственно из вычислителей.</summary>
    public interface IBasicEventsRepository
    {
        /// <summary>Получает события из репозитория.</summary>
        /// <param name="request">request.</param>
        /// <param name="cancellationToken">Сигнал об отмене.</param>
        ///
        /// <returns>
        /// Объект для чтения результатов из репозитория.
        /// </returns>
        Task<IReadOnlyList<StoredEvent>> GetEventsAsync(GetBasicEventsRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Returns only event identifiers; load the events with GetEventsAsync.
        /// </summary>
        Task<IReadOnlyList<Guid>> FindEventsAsync(FindEventsRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Overload filtered by an EventRepositoryFilter; use the same filter with
        /// GetEventsCountAsync so the count and the list match.
        /// </summary>
        Task<IReadOnlyList<StoredEvent>> GetEventsAsync(EventRepositoryFilter filter, CancellationToken cancellationToken);
        Task<int> GetEventsCountAsync(EventRepositoryFilter filter, CancellationToken cancellationToken);
        /// <summary>
        /// Returns the photos stored for one event.
        /// </summary>
        Task<IReadOnlyList<Photo>> GetImagesAsync(Guid eventID, CancellationToken cancellationToken);
    }
}
