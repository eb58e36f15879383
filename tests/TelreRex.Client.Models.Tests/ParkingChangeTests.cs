using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.Client.Models.Tests;

public class ParkingChangeTests
{
    private sealed class Parking(Marker server, params string[] parkingIds) : IParking
    {
        public object Received { get; private set; }

        public Task<IReadOnlyList<ParkingGroup>> GetParkingGroupsAsync(CancellationToken cancellationToken)
            => Task.FromResult<IReadOnlyList<ParkingGroup>>(parkingIds.Select(x => new ParkingGroup(x, x, server)).ToList());

        public Task<ParkingEvent> AddCarAsync(OpenParkingTicketRequest request, CancellationToken cancellationToken)
        {
            Received = request;
            return Task.FromResult<ParkingEvent>(new ParkingEnterEvent(Marker.Empty, server));
        }

        public Task<ParkingEvent> DropCarAsync(CloseParkingTicketRequest ticketRequest, CancellationToken cancellationToken)
        {
            Received = ticketRequest;
            return Task.FromResult<ParkingEvent>(new ParkingEnterEvent(Marker.Empty, server));
        }

        public Task<ObjectAppearanceIdResponse> FindEventsAsync(FindParkingEventsRequest request, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<ParkingAppearanceResponse> GetEventsAsync(GetParkingEventsRequest request, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<ParkingAppearanceResponse> GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<IReadOnlyList<ParkingEvent>> DropAllCarsAsync(CloseAllParkingRequest ticketRequest, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<ParkingAppearanceResponse> GetRecentParkingEventsAsync(LastParkingRecognitionRequest request, CancellationToken cancellationToken) => throw new NotSupportedException();
    }

    private sealed class ParkingService(Dictionary<Marker, Parking> parkings) : IParkingService
    {
        public IParking TryGetParking(Marker serverMarker) => parkings.GetValueOrDefault(serverMarker);
        public IEnumerable<IParking> GetAllActive() => parkings.Values;
    }

    private static readonly Marker First = Marker.ForServer("nva", "first");
    private static readonly Marker Second = Marker.ForServer("nva", "second");

    [Fact]
    public async Task ACarPutInGoesToTheServerOfItsParkingAndOneTakenOutToTheServerOfItsStay()
    {
        var first = new Parking(First, "north");
        var second = new Parking(Second, "south");
        var service = new ParkingService(new() { [First] = first, [Second] = second });

        var open = new OpenParkingTicketRequest(new CarNumber("A123BC77", "RU"), DateTime.Now, "south", null);
        var entered = await open.ModifyAsync(service, CancellationToken.None);
        Assert.Same(open, second.Received);
        Assert.Null(first.Received);
        Assert.Equal(Second, entered.ServerMarker);

        var close = new CloseParkingTicketRequest("stay-1", First, DateTime.Now, null);
        await close.ModifyAsync(service, CancellationToken.None);
        Assert.Same(close, first.Received);
    }

    [Fact]
    public async Task AParkingOrServerThatNoActiveServerHoldsIsRefused()
    {
        var service = new ParkingService(new() { [First] = new Parking(First, "north") });

        await Assert.ThrowsAsync<AnalyticsException>(() => new OpenParkingTicketRequest(new CarNumber("A1", "RU"), DateTime.Now, "west", null).ModifyAsync(service, CancellationToken.None));
        await Assert.ThrowsAsync<AnalyticsException>(() => new CloseParkingTicketRequest("stay-1", Second, DateTime.Now, null).ModifyAsync(service, CancellationToken.None));
    }
}
