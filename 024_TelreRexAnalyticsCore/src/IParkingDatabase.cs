/*
 * Async storage contract for parking. It covers parking events, found by id or read in full;
 * parking groups, with add, edit, delete and list calls; and opening, closing, updating and
 * deleting parking records. It also looks up license plate traces near an event or by entrance.
 * Every method takes a CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface IParkingDatabase
    {
        Task<IReadOnlyList<Guid>> FindParkingAsync(FindParkingRequest request, CancellationToken cancellationToken);

        Task<IReadOnlyList<ParkingEvent>> GetParkingAsync(GetParkingRequest request, CancellationToken cancellationToken);

        Task<ParkingEvent> GetEnterTraceAsync(GetEnterTraceRequest request, CancellationToken cancellationToken);

        Task<ParkingGroup> AddParkingGroupAsync(AddParkingGroupRequest group, CancellationToken cancellationToken);

        Task<ParkingGroup> EditParkingGroupAsync(EditParkingGroupRequest group, CancellationToken cancellationToken);

        Task DeleteParkingGroupAsync(DeleteRequest request, CancellationToken cancellationToken);

        Task<IReadOnlyList<ParkingGroup>> GetAllParkingGroupsAsync(GetAllParkingGroupsRequest request, CancellationToken cancellationToken);

        Task<ParkingEvent> OpenParkingAsync(OpenParkingRequest openParkingRequest, CancellationToken cancellationToken);

        Task<ParkingEvent> CloseParkingAsync(CloseParkingRequest addParkingRequest, CancellationToken cancellationToken);

        /// <summary>
        /// A bulk close that returns a list, where CloseParkingAsync returns one event.
        /// </summary>
        Task<IReadOnlyList<ParkingEvent>> CloseAllParkingAsync(CloseAllParkingRequest request, CancellationToken cancellationToken);

        Task<IReadOnlyList<ParkingEvent>> GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// DeleteParkingEntranceAsync and FindTraceByEntranceAsync take the same EntranceRequest
        /// type.
        /// </summary>
        Task DeleteParkingEntranceAsync(EntranceRequest request, CancellationToken cancellationToken);

        Task<LicensePlateAppearance> FindNearEventAsync(FindNearEventRequest request, CancellationToken cancellationToken);

        Task<LicensePlateAppearance> FindTraceByEntranceAsync(EntranceRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the group delete, this returns a ParkingEvent.
        /// </summary>
        Task<ParkingEvent> DeleteParkingAsync(DeleteRequest request, CancellationToken cancellationToken);

        Task<ParkingEvent> UpdateParkingAsync(UpdateParkingRequest request, CancellationToken cancellationToken);
    }
}
