using System.Net.Http.Json;
using CertificateCheckService;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.AlarmEvents;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Services;
using Sdk = TelreRex.Analytics.SDK;

namespace TelreRex.Analytics.Core.Tests;

/// <summary>
/// The alarm rules beside the code conditions, as the start joins them to the composite checker:
/// car groups on recognized plates, counted classes over a channel group, QR certificates checked
/// at a certificate service (its stand-in on this machine).
/// </summary>
public sealed class AlarmRulesTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-rules-").FullName;
    private readonly string _db;
    private readonly ChannelsGroup _gate = new(Guid.NewGuid(), "Gate", null);
    private readonly ConfigurationManager _configuration;
    private readonly SqliteRepository<ChannelsGroup, ChannelsGroup> _channelsGroups;
    private readonly List<IDisposable> _disposables = new();

    public AlarmRulesTests()
    {
        _db = $"Data Source={Path.Combine(_directory, "analytics.db")};Pooling=False";
        _channelsGroups = new(_db, "channels-group", g => g.Id, g => g);
        _channelsGroups.CreateAsync(_gate, default).Wait();
        _configuration = new ConfigurationManager(Path.Combine(_directory, "channels.json"), null, new ServerInformation(),
            NullLogger<ConfigurationManager>.Instance);
        var counter = new Sdk.ClassCounterDetectorSettings
        {
            Engine = "TestEngine", Limits = new[] { new Sdk.ClassLimit(Sdk.ObjectClassType.Human, new Sdk.DataLimits()) },
        };
        _configuration.TryUpdate(new ServerConfig
        {
            Channels = new Dictionary<int, Channel>
            {
                [1] = Channels.OfFrames(0) with
                {
                    ChannelsGroupsIds = new[] { _gate.Id },
                    Analytics = new AnalyticsSettings { Detectors = new Sdk.DetectorSettings[] { counter } },
                }
            }
        });
    }

    private T Own<T>(T disposable) where T : IDisposable
    {
        _disposables.Add(disposable);
        return disposable;
    }

    /// <summary>
    /// The composite checker as the start makes it, with the given checker beside the code one.
    /// </summary>
    private CompositeAlarmEventsChecker Composite(IAlarmEventsChecker checker) => Own(new CompositeAlarmEventsChecker(_configuration, _channelsGroups,
        Own(new CodeAlarmEventsChecker(new SqliteRepository<AlarmCodeDetailed, AlarmCode>(_db, "alarm-code", c => c.Id, c => c),
            new SqliteRepository<CodeAlarmCondition, AlarmConditionDescription>(_db, "code-alarm-condition", c => c.Id, c => c),
            NullLogger<CodeAlarmEventsChecker>.Instance)),
        NullLogger<CompositeAlarmEventsChecker>.Instance, new[] { checker }));

    /// <summary>
    /// Checks the events on channel 1 until the checkers, which load their rules in the
    /// background, give something, or the time is up.
    /// </summary>
    private static async Task<IReadOnlyList<InfoEventBase>> CheckAsync(ICompositeAlarmEventsChecker checker, params AnalyticsEvent[] events)
    {
        IReadOnlyList<InfoEventBase> result = Array.Empty<InfoEventBase>();
        await Channels.WaitAsync(() => (result = checker.CheckConditions(events, 1)).Count > 0, TimeSpan.FromSeconds(10));
        return result;
    }

    [Fact]
    public async Task A_car_of_a_watched_group_raises_its_plate_alarm_and_another_car_does_not()
    {
        var cars = new SqliteCarsDatabase(_db, _configuration, new ChannelMarkerService());
        var staff = await cars.AddCarGroupAsync(new CarGroupRequest(new UnknownUser()) { Group = new CarGroup { Name = "Staff" } }, default);
        var car = await cars.AddCarAsync(new CarInfoAddRequest(new UnknownUser())
        {
            CarInformation = new CarInformation { Number = "A123BC", Country = "RU" }, Groups = new List<CarGroup> { staff },
        }, default);
        var visitor = await cars.AddCarAsync(new CarInfoAddRequest(new UnknownUser()) { CarInformation = new CarInformation { Number = "X1" } }, default);
        var conditions = new SqliteRepository<LicensePlateCondition, AlarmConditionDescription>(_db, "license-plate-condition", c => c.Id, c => c);
        await conditions.CreateAsync(new LicensePlateCondition(Guid.NewGuid(), "Staff car at the gate", null, "& intersect intersect",
            new[] { staff }, new[] { _gate }), default);
        var checker = Composite(Own(new AutoAlarmEventsChecker(cars, conditions, NullLogger<AutoAlarmEventsChecker>.Instance)));

        var alarm = Assert.IsType<AutoAlarmEvent>(Assert.Single(await CheckAsync(checker,
            new LicensePlateRecognizedEvent { Number = "A123BC", Car = car, EventTime = DateTime.Now })));
        Assert.Equal("Staff car at the gate", alarm.AlarmCondition.Name);
        Assert.Equal(car.ID, alarm.Auto.ID);
        Assert.Equal(new[] { staff }, alarm.TriggeredAutoGroups);
        Assert.Empty(checker.CheckConditions(new[] { new LicensePlateRecognizedEvent { Number = "X1", Car = visitor, EventTime = DateTime.Now } }, 1));
    }

    [Fact]
    public async Task More_counted_objects_than_the_condition_allows_raise_a_counting_alarm()
    {
        var conditions = new SqliteRepository<ClassCountingCondition, AlarmConditionDescription>(_db, "class-counting-condition", c => c.Id, c => c);
        await conditions.CreateAsync(new ClassCountingHighCondition(Guid.NewGuid(), "Crowd", null,
            new ClassCountingConditionRequest(ObjectClassType.Human, 2, TimeSpan.FromSeconds(1), _gate, false)), default);
        var checker = Composite(Own(new ClassCountingAlarmEventsChecker(conditions, NullLogger<ClassCountingAlarmEventsChecker>.Instance, _configuration)));
        ClassCountingNotifyEvent Count(int value, DateTime time) =>
            new() { ClassType = ObjectClassType.Human, Value = value, TrackingTime = TimeSpan.FromSeconds(5), Time = time };

        var now = DateTime.Now;
        var twoPeople = await CheckAsync(checker, Count(2, now));
        Assert.DoesNotContain(twoPeople, e => e is ClassCountingAlarmEvent);
        var threePeople = checker.CheckConditions(new[] { Count(3, now.AddSeconds(1)) }, 1);

        var alarm = Assert.IsType<ClassCountingHighAlarmEvent>(Assert.Single(threePeople, e => e is ClassCountingAlarmEvent));
        Assert.Equal(3, alarm.Value);
        Assert.Equal("Crowd", alarm.AlarmCondition.Name);
    }

    [Fact]
    public void A_counting_condition_without_a_group_is_reset_when_its_class_is_no_longer_counted()
    {
        var checker = new ClassCountingConditionHighChecker(new ClassCountingHighCondition(Guid.NewGuid(), "Crowd", null,
            new ClassCountingConditionRequest(ObjectClassType.Human, 2, TimeSpan.FromSeconds(1), null, false)));
        var reset = false;
        checker.CheckerReset += (_, _) => reset = true;

        checker.ClassChanged(new Dictionary<ObjectClassType, Guid[]> { [ObjectClassType.Human] = new[] { _gate.Id } });

        Assert.True(reset);
    }

    [Fact]
    public async Task A_QR_certificate_is_checked_at_the_certificate_service()
    {
        var service = CertificateCheckServer.Create("http://127.0.0.1:0");
        await service.StartAsync();
        try
        {
            var server = new Uri(service.Urls.First() + "/");
            using var http = new HttpClient { BaseAddress = server };
            (await http.PostAsJsonAsync("certificates", new Certificate("9100000012345678", DateTime.Now.AddDays(30), "Ivanov I.", new DateTime(1980, 1, 2), "1234 567890"))).EnsureSuccessStatusCode();
            (await http.PostAsJsonAsync("certificates", new Certificate("9100000087654321", DateTime.Now.AddDays(-1), "Petrov P.", new DateTime(1970, 3, 4), "4321 098765"))).EnsureSuccessStatusCode();
#pragma warning disable CS0618
            var checker = Composite(Own(new QrVerificationEventsChecker(
                Own(new CovidCertResponseService(NullLogger<CovidCertResponseService>.Instance, server)), NullLogger<CodeAlarmEventsChecker>.Instance)));
#pragma warning restore CS0618
            QrVerificationEvent Code(string id) => new() { Recognized = true, EventTime = DateTime.Now, Text = "https://www.gosuslugi.ru/covid-cert/status/" + id + "?lang=ru" };

            var valid = Assert.IsType<QrVerificationAlarmEvent>(Assert.Single(await CheckAsync(checker, Code("9100000012345678"))));
            var expired = Assert.IsType<QrVerificationAlarmEvent>(Assert.Single(await CheckAsync(checker, Code("9100000087654321"))));
            var unknown = Assert.IsType<QrVerificationAlarmEvent>(Assert.Single(await CheckAsync(checker, Code("9100000000000000"))));

            Assert.Equal(QrVerificationStatus.Ok, valid.QrVerificationStatus);
            Assert.Equal("Ivanov I.", valid.QrVerificationData.SurName);
            Assert.Equal(new DateTime(1980, 1, 2), valid.QrVerificationData.BirthDate);
            Assert.Equal(QrVerificationStatus.Expired, expired.QrVerificationStatus);
            Assert.Equal(QrVerificationStatus.Error, unknown.QrVerificationStatus);
        }
        finally
        {
            await service.StopAsync();
        }
    }

    public void Dispose()
    {
        foreach (var disposable in Enumerable.Reverse(_disposables))
            disposable.Dispose();
        Directory.Delete(_directory, true);
    }
}
