using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.AlarmEvents;
using TelreRex.Analytics.Core.Configuration;
using Sdk = TelreRex.Analytics.SDK;

namespace TelreRex.Analytics.Core.Tests;

/// <summary>
/// Plates, parkings and repeated passages as the start joins them: the bus records each frame's
/// plates through the parking and repeated-passage services into the SQLite store.
/// </summary>
public sealed class CarsTests : IDisposable
{
    private static readonly AuthorizedUser User = new UnknownUser();
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-cars-").FullName;
    private readonly Guid _parkingGroup;
    private readonly CollectingConsumer _consumer = new();
    private readonly SqliteCarsDatabase _database;
    private readonly ParkingService _parking;
    private readonly AlarmCheckingMessageBus _bus;
    private readonly BufferBlock<FrameResult> _frames = new();

    public CarsTests()
    {
        var configuration = new ConfigurationManager(Path.Combine(_directory, "channels.json"), null, new ServerInformation(),
            NullLogger<ConfigurationManager>.Instance);
        var markers = new ChannelMarkerService();
        _database = new SqliteCarsDatabase($"Data Source={Path.Combine(_directory, "analytics.db")};Pooling=False", configuration, markers);
        _parkingGroup = _database.AddParkingGroupAsync(new AddParkingGroupRequest(User) { Name = "Yard" }, default).Result.ID;
        var plates = new Sdk.LicensePlateRecognitionDetectorSettings
        {
            Engine = "TestEngine",
            Parking = new Sdk.ParkingSettings
            {
                IsEnabled = true, ParkingID = _parkingGroup,
                Enter = new Sdk.ParkingEntrance { Direction = Sdk.MovingDirection.Toward },
                Exit = new Sdk.ParkingEntrance { Direction = Sdk.MovingDirection.Backward },
            },
        };
        configuration.TryUpdate(new ServerConfig
        {
            Channels = new Dictionary<int, Channel>
            {
                [1] = Channels.OfFrames(0) with
                {
                    Analytics = new AnalyticsSettings { Detectors = new Sdk.DetectorSettings[] { plates } },
                    PostProcessing = new PostProcessingSettings(null, new Sdk.RepeatedPassageSettings(true, 2, TimeSpan.FromHours(1))),
                }
            }
        });
        _parking = new ParkingService(_database, configuration, NullLogger<IParkingService>.Instance, markers);
        var recorder = new CarEventsRecorder(_database, _parking, new RepeatedPassageService(configuration, markers, _database, _database), markers);
        _bus = new AlarmCheckingMessageBus(new[] { _consumer }, new CompositeAlarmEventsCheckerStub(), NullLogger<IMessageBus>.Instance, recorder);
        _bus.Link(_frames);
    }

    /// <summary>
    /// Sends a frame with a recognized plate and returns the message the bus made of it.
    /// </summary>
    private async Task<ChannelBusMessage> PassAsync(string number, Sdk.MovingDirection direction, DateTime time, Guid? trace = null)
    {
        var sent = _consumer.Messages.Count;
        var plate = new LicensePlateRecognizedEvent
        {
            NumberID = trace ?? Guid.NewGuid(), Number = number, Country = "RU", Direction = (MovingDirection)direction, EventTime = time,
        };
        _frames.Post(new FrameResult(new VideoFrame(RasterImage.CreateBgr24(8, 8)) { Timestamp = time }, true,
            Array.Empty<AnalyticsObject>(), new AnalyticsEvent[] { plate }) { ChannelID = 1 });
        Assert.True(await Channels.WaitAsync(() => _consumer.Messages.Count > sent, TimeSpan.FromSeconds(10)));
        return (ChannelBusMessage)_consumer.Messages[sent];
    }

    [Fact]
    public async Task A_car_entering_and_leaving_opens_and_closes_its_parking()
    {
        var now = DateTime.Now;
        var enter = Assert.IsType<ParkingEnterEvent>(Assert.Single((await PassAsync("A123BC", Sdk.MovingDirection.Toward, now.AddMinutes(-5))).Parking.ParkingEvents));
        Assert.Equal(_parkingGroup, enter.ParkingID);
        Assert.Single(await _database.GetActiveParkingAsync(new GetActiveParkingRequest(User), default));

        var exit = Assert.IsType<ParkingExitEvent>(Assert.Single((await PassAsync("A123BC", Sdk.MovingDirection.Backward, now)).Parking.ParkingEvents));

        Assert.Equal(enter.ID, exit.ID);
        Assert.Equal(enter.Enter.TraceID, exit.Enter.TraceID);
        Assert.Empty(await _database.GetActiveParkingAsync(new GetActiveParkingRequest(User), default));
        var stored = Assert.IsType<ParkingExitEvent>(Assert.Single(await _database.GetParkingAsync(new GetParkingRequest(User) { Parkings = new[] { enter.ID } }, default)));
        Assert.Equal(exit.Exit.TraceID, stored.Exit.TraceID);
        Assert.Equal("1", stored.Exit.Channel);
    }

    [Fact]
    public async Task An_exit_without_an_open_parking_closes_nothing()
    {
        Assert.Empty((await PassAsync("A123BC", Sdk.MovingDirection.Backward, DateTime.Now)).Parking.ParkingEvents);
        Assert.Empty(await _database.FindParkingAsync(new FindParkingRequest(User), default));
    }

    [Fact]
    public async Task The_second_pass_of_a_number_within_the_interval_is_a_repeated_passage()
    {
        var now = DateTime.Now;
        Guid first = Guid.NewGuid(), second = Guid.NewGuid(), other = Guid.NewGuid();
        await PassAsync("A123BC", Sdk.MovingDirection.Toward, now.AddMinutes(-10), first);
        await PassAsync("X777XX", Sdk.MovingDirection.Toward, now.AddMinutes(-5), other);
        await PassAsync("A123BC", Sdk.MovingDirection.Toward, now, second);

        var repeated = await _database.GetRepeatedPassagesAsync(new GetCarEventsRequest(User) { TraceIds = new[] { first, other, second } }, default);

        Assert.Equal(new[] { second }, repeated);
    }

    [Fact]
    public async Task Editing_the_number_of_an_enter_moves_the_parking_to_the_new_number()
    {
        var trace = Guid.NewGuid();
        var enter = (await PassAsync("A123BC", Sdk.MovingDirection.Toward, DateTime.Now, trace)).Parking.ParkingEvents[0];

        var modification = await _database.ModifyCarTraceAsync(new ModifyCarTraceRequest(User) { TraceId = trace, Number = "B456CD" }, default);
        await _parking.ProcessCarTraceModificationAsync(new ModifyParkingRequest(User, modification), default);

        Assert.True(modification.ParkingModificationInfo.ParkingData.IsEnter);
        Assert.Empty(await _database.GetParkingAsync(new GetParkingRequest(User) { Parkings = new[] { enter.ID } }, default));
        var moved = Assert.Single(await _database.GetActiveParkingAsync(new GetActiveParkingRequest(User), default));
        Assert.Equal("B456CD", moved.Number);
        Assert.Equal(trace, moved.Enter.TraceID);
    }

    public void Dispose()
    {
        _bus.Dispose();
        Directory.Delete(_directory, true);
    }
}
