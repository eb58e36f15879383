/*
 * Combines the car-group and car management contracts with license plate event search and car
 * trace edits. FindEventsAsync returns ids, GetEventsAsync returns full LicensePlateAppearance
 * records, and ModifyCarTraceAsync returns a CarTraceModification, the type the strategy resolver
 * takes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface ILicensePlateRepository : IAutoGroupManagementService, IAutoManagementService
    {
        /// <summary>
        /// Raised when a car or a car group changes.
        /// </summary>
        event Action CarItemsChanged;

        Task<IReadOnlyList<Guid>> FindEventsAsync(FindCarEventsRequest findEventsRequest, CancellationToken cancellationToken);
        Task<IReadOnlyList<LicensePlateAppearance>> GetEventsAsync(GetCarEventsRequest findNumberRequest, CancellationToken cancellationToken);

        Task<CarTraceModification> ModifyCarTraceAsync(ModifyCarTraceRequest request, CancellationToken cancellationToken);
    }
}
