/*
 * Parking analytics: find and load parking events, list active parking, open a ticket for a car,
 * close one ticket or all of them, list parking groups and fetch recent recognitions. Opening or
 * closing one ticket returns a single ParkingEvent; closing all returns a list of them.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IParking
{
    /// <summary>
    /// Returns ids; GetEventsAsync loads the events for a GetParkingEventsRequest.
    /// </summary>
    Task<ObjectAppearanceIdResponse> FindEventsAsync(FindParkingEventsRequest request, CancellationToken cancellationToken);
    Task<ParkingAppearanceResponse> GetEventsAsync(GetParkingEventsRequest request, CancellationToken cancellationToken);
    Task<ParkingAppearanceResponse> GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken);
    Task<ParkingEvent> AddCarAsync(OpenParkingTicketRequest request, CancellationToken cancellationToken);
    Task<ParkingEvent> DropCarAsync(CloseParkingTicketRequest ticketRequest, CancellationToken cancellationToken);
    Task<IReadOnlyList<ParkingEvent>> DropAllCarsAsync(CloseAllParkingRequest ticketRequest, CancellationToken cancellationToken);

    Task<IReadOnlyList<ParkingGroup>> GetParkingGroupsAsync(CancellationToken cancellationToken);

    Task<ParkingAppearanceResponse> GetRecentParkingEventsAsync(LastParkingRecognitionRequest request, CancellationToken cancellationToken);
}
