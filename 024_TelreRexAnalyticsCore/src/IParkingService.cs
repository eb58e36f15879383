/*
 * Parking service contract that repeats the database's find, get, group, open and close calls and
 * adds processing. It has no entrance, near-event, enter-trace, delete or update calls of its own.
 * ProcessParkingAsync returns a ParkingInfo, and ProcessCarTraceModificationAsync takes a
 * ModifyParkingRequest. Two events report results.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface IParkingService
    {
        /// <summary>
        /// Its payload type matches the result of IParkingEditStrategy.ExecuteAsync.
        /// </summary>
        event EventHandler<IReadOnlyList<ParkingEvent>> EditParking;

        /// <summary>
        /// Carries the same ParkingInfo type that ProcessParkingAsync returns.
        /// </summary>
        event EventHandler<ParkingInfo> NewParking;

        Task<IReadOnlyList<Guid>> FindParkingAsync(FindParkingRequest request, CancellationToken cancellationToken);

        Task<IReadOnlyList<ParkingEvent>> GetParkingAsync(GetParkingRequest request, CancellationToken cancellationToken);

        Task<ParkingGroup> AddParkingGroupAsync(AddParkingGroupRequest group, CancellationToken cancellationToken);

        Task<ParkingGroup> EditParkingGroupAsync(EditParkingGroupRequest group, CancellationToken cancellationToken);

        Task DeleteParkingGroupAsync(DeleteRequest request, CancellationToken cancellationToken);

        Task<IReadOnlyList<ParkingGroup>> GetAllParkingGroupsAsync(GetAllParkingGroupsRequest request, CancellationToken cancellationToken);

        Task<ParkingEvent> OpenParkingAsync(OpenParkingRequest openParkingRequest, CancellationToken cancellationToken);

        Task<ParkingEvent> CloseParkingAsync(CloseParkingRequest closeParkingRequest, CancellationToken cancellationToken);

        Task<IReadOnlyList<ParkingEvent>> CloseAllParkingAsync(CloseAllParkingRequest request, CancellationToken cancellationToken);

        Task<IReadOnlyList<ParkingEvent>> GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken);

        Task<ParkingInfo> ProcessParkingAsync(ProcessParkingRequest request, CancellationToken cancellationToken);

        Task ProcessCarTraceModificationAsync(ModifyParkingRequest request, CancellationToken cancellationToken);
    }
}
