using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using Xunit;

namespace TelreRex.EventFeed.Tests;

/// <summary>
/// The licence-plate feed's server work as its view models run it: alarms, the car dictionary and
/// the parking search.
/// </summary>
public class CarNumberFeedTests
{
    private static readonly Marker Server = Marker.ForServer("analytics", "localhost");

    [Fact]
    public async Task AlarmsOfEveryRecognizerOfTheChannelsAreJoinedAndAFailingOneIsLeftOut()
    {
        var requests = new List<FindCarAlarmEventsRequest>();
        ICarRecognition Recognizer(params string[] alarmIds) => Fake<ICarRecognition>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["FindAlarmEventsAsync"] = a =>
            {
                requests.Add((FindCarAlarmEventsRequest)a[0]!);
                return alarmIds.Length == 0 ? Task.FromException<FindCarAlarmResponse>(new AnalyticsException("down")) : Task.FromResult(new FindCarAlarmResponse(alarmIds));
            },
            ["GetAlarmEventsAsync"] = a => Task.FromResult(new CarAlarmAppearanceResponse(((GetCarAlarmEventsRequest)a[0]!).Ids
                .Select(id => new CarAlarmEvent(Marker.Empty, Server) { ID = id, CauseEventID = "plate-" + id }).ToList())),
        });
        var channels = new[] { new TrackedAnalyticsChannel(Marker.ForCamera(Server, 1), "gate") };
        var assistant = new CarAlarmAssistant(_ => [Recognizer("a1", "a2"), Recognizer(), Recognizer("b1")]);

        var alarms = await assistant.GetCarAlarmsAsync(new FindCarAlarmEventsRequest { Count = 40, OrderByDescending = true }, channels, CancellationToken.None);

        Assert.Equal(["a1", "a2", "b1"], alarms.Select(x => x.ID).Order());
        Assert.Equal("plate-b1", alarms.Single(x => x.ID == "b1").CauseEventID);
        Assert.All(requests, r => Assert.True(r.Count == 40 && r.OrderByDescending));
    }

    [Fact]
    public async Task AnAddedCarIsReloadedFromTheDictionaryAfterItsCachedCopyIsDropped()
    {
        var calls = new List<string>();
        var added = new CarProperties("car-1", new CarNumber("A123BC", "RU"), null!, null!, null!, string.Empty, []);
        var recognizer = Fake<ICarRecognition>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["AddCarAsync"] = a => { calls.Add("add " + ((AddCarProperties)a[0]!).CarNumber.Number); return Task.FromResult(added); },
        });
        var recognition = Fake<ICarRecognitionService>.Of(new Dictionary<string, Func<object?[], object?>> { ["TryCarRecognition"] = _ => recognizer });
        var dictionary = Fake<ICarsDictionaryService>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["ForgetCar"] = a => { calls.Add("forget " + a[0]); return null; },
            ["FindCarAsync"] = a => { calls.Add("find " + a[0]); return Task.FromResult(added); },
        });
        var logic = new AddNewCarLogic(null!, new List<AnalyticsEventViewModel>(),
            new ReadOnlyObservableCollection<TrackedAnalyticsChannel>([]), Fake<IAnalyticsLinkService>.Of(new Dictionary<string, Func<object?[], object?>>()),
            recognition, dictionary);

        var result = await logic.AddCarAsync(new AddCarProperties(new CarNumber("A123BC", "RU"), null!, null!, null!, string.Empty, []), CancellationToken.None);

        Assert.NotNull(result);
        Assert.Equal(["add A123BC", "forget car-1", "find car-1"], calls);
    }

    [Fact]
    public async Task ParkingSearchJoinsTheStaysOfEveryParkingServerByTheirLatestMoment()
    {
        ParkingEvent Stay(string id, int enterHour, int? exitHour) => new ParkingEnterEvent(Marker.Empty, Server)
        {
            ID = id,
            Enter = new ParkingProperties(DateTime.Today.AddHours(enterHour)),
            Exit = exitHour is null ? null : new ParkingProperties(DateTime.Today.AddHours(exitHour.Value)),
        };
        IParking Parking(FindParkingEventsRequest? seen, params ParkingEvent[] stays) => Fake<IParking>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["FindEventsAsync"] = a => stays.Length == 0
                ? Task.FromException<ObjectAppearanceIdResponse>(new AnalyticsException("down"))
                : Task.FromResult(new ObjectAppearanceIdResponse { Ids = stays.Select(x => x.ID).ToList() }),
            ["GetEventsAsync"] = a => Task.FromResult(new ParkingAppearanceResponse(stays.Where(x => ((GetParkingEventsRequest)a[0]!).Ids.Contains(x.ID)).ToList())),
        });
        var service = Fake<IParkingService>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["GetAllActive"] = _ => new[] { Parking(null, Stay("left", 8, 12), Stay("shared", 9, null)), Parking(null), Parking(null, Stay("shared", 9, null), Stay("now", 10, null)) },
        });

        var stays = await service.FindAsync(new FindParkingEventsRequest(), CancellationToken.None);

        Assert.Equal(["shared", "now", "left"], stays.Select(x => x.ID));
    }

    [Fact]
    public void ASavedPlateWidgetAsksAgainForTheEventTypesOfItsToggles()
    {
        var widget = new CarNumberWidget { IsParkingEnabled = true, IsRulesEnabled = true, ShowNotFound = false };
        var serializer = new DataContractSerializer(typeof(CarNumberWidget));
        using var stream = new MemoryStream();
        serializer.WriteObject(stream, widget);
        stream.Position = 0;

        var loaded = (CarNumberWidget)serializer.ReadObject(stream)!;

        Assert.True(loaded.IsParkingEnabled && loaded.IsRulesEnabled && !loaded.ShowNotFound);
        Assert.Equal(
            new[] { typeof(CarNumberRecognizedEvent), typeof(ParkingEnterEvent), typeof(ParkingExitEvent), typeof(CarAlarmEvent), typeof(CarNumberUnrecognizedEvent) },
            loaded.EventTypes);
    }

    [Fact]
    public void ANewPlateWidgetAsksForTheSameEventTypesBeforeAndAfterSaving()
    {
        var widget = new CarNumberWidget();
        var serializer = new DataContractSerializer(typeof(CarNumberWidget));
        using var stream = new MemoryStream();
        serializer.WriteObject(stream, widget);
        stream.Position = 0;

        var loaded = (CarNumberWidget)serializer.ReadObject(stream)!;

        Assert.Equal(loaded.EventTypes, widget.EventTypes);
    }
}
