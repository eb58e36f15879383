using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.AlarmEvents;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Tests;

/// <summary>
/// Person-checkpoint sessions on their schedules, as the start joins them: the sessions manager
/// checks each frame beside the alarm rules, and the bus counts the persons it finds.
/// </summary>
public sealed class CheckpointTests : IDisposable
{
    private const string Marker = "nvaid://server/1";
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-checkpoint-").FullName;
    private readonly string _db;
    private readonly ConfigurationManager _configuration;
    private readonly ChannelMarkerService _markers = new();
    private readonly SqliteEntityRepository<PersonCheckpointSchedule> _schedules;
    private readonly SqlitePersonCheckpointRepository _sessions;
    private readonly List<IDisposable> _disposables = new();

    public CheckpointTests()
    {
        _db = $"Data Source={Path.Combine(_directory, "analytics.db")};Pooling=False";
        _configuration = new ConfigurationManager(Path.Combine(_directory, "channels.json"), null, new ServerInformation(),
            NullLogger<ConfigurationManager>.Instance);
        _configuration.TryUpdate(new ServerConfig { Channels = new Dictionary<int, Channel> { [1] = Channels.OfFrames(0) } });
        _schedules = new SqliteEntityRepository<PersonCheckpointSchedule>(_db, "person-checkpoint-schedule", s => s.Id);
        _sessions = new SqlitePersonCheckpointRepository(_db);
    }

    private sealed class SameClock : IServerTimeOffsetManager
    {
        public Task<TimeSpan> GetOffsetAsync(ChannelMarker marker, CancellationToken cancellationToken) => Task.FromResult(TimeSpan.Zero);
    }

    private PersonCheckpointSessionsManager Manager()
    {
        var manager = new PersonCheckpointSessionsManager(_schedules, NullLogger<PersonCheckpointSessionsManager>.Instance, _sessions, _markers,
            new SameClock(), _configuration);
        _disposables.Add(manager);
        return manager;
    }

    private async Task<PersonCheckpointSchedule> ScheduleAsync(TimeSpan start, TimeSpan end)
    {
        var schedule = new PersonCheckpointSchedule { Id = Guid.NewGuid(), Channel = ChannelMarker.Detect(Marker), Start = start, End = end };
        return await _schedules.CreateAsync(schedule, default);
    }

    [Fact]
    public async Task A_schedule_running_now_opens_a_session_when_its_channel_comes_and_counts_the_faces_seen_on_it()
    {
        var now = DateTime.Now.TimeOfDay;
        var schedule = await ScheduleAsync(TimeSpan.FromTicks(Math.Max(0, (now - TimeSpan.FromMinutes(1)).Ticks)), now + TimeSpan.FromHours(1));
        var manager = Manager();
        var started = new List<StartSessionEvent>();
        manager.NewEvent += (_, e) => { lock (started) if (e is StartSessionEvent s) started.Add(s); };

        _markers.TryAddReplacement("1", Marker);
        Assert.True(await Channels.WaitAsync(() => manager.GetRunningSession(schedule.Id) != null, TimeSpan.FromSeconds(10)));

        var session = Assert.Single(started).Session;
        Assert.Equal(schedule.Id, session.ScheduleID);
        Assert.Equal(Marker, session.Channel.AsString());
        var consumer = new CollectingConsumer();
        using var bus = new AlarmCheckingMessageBus(new[] { consumer }, new CompositeAlarmEventsChecker(_configuration,
                new SqliteRepository<ChannelsGroup, ChannelsGroup>(_db, "channels-group", g => g.Id, g => g),
                new CodeAlarmEventsChecker(new SqliteRepository<AlarmCodeDetailed, AlarmCode>(_db, "alarm-code", c => c.Id, c => c),
                    new SqliteRepository<CodeAlarmCondition, AlarmConditionDescription>(_db, "code-alarm-condition", c => c.Id, c => c),
                    NullLogger<CodeAlarmEventsChecker>.Instance),
                NullLogger<CompositeAlarmEventsChecker>.Instance, new[] { manager }),
            NullLogger<IMessageBus>.Instance, checkpoints: _sessions);
        var frames = new BufferBlock<FrameResult>();
        bus.Link(frames);
        var person = Guid.NewGuid();
        frames.Post(new FrameResult(new VideoFrame(RasterImage.CreateBgr24(8, 8)), true, Array.Empty<AnalyticsObject>(),
            new AnalyticsEvent[] { new FaceIdentifiedEvent { PersistentID = person, ObjectID = Guid.NewGuid(), EventTime = DateTime.Now } }) { ChannelID = 1 });

        Assert.True(await Channels.WaitAsync(() => consumer.Messages.Count > 0, TimeSpan.FromSeconds(10)));
        var seen = Assert.Single((await _sessions.GetPersonCheckpointSessionAsync(session.ID, default)).Events);
        Assert.Equal(person, seen.PersonId);
    }

    [Fact]
    public async Task A_session_whose_end_passed_while_the_server_was_off_is_ended_at_start()
    {
        var schedule = await ScheduleAsync(TimeSpan.Zero, TimeSpan.FromTicks(1));
        var stale = Assert.Single(await _sessions.CreateSessionAsync(new CreatePersonCheckpointEventRequest(DateTime.Now.AddDays(-1))
        {
            Channel = Marker, Schedule = schedule, ScheduleId = schedule.Id,
        }, default));

        var manager = Manager();

        Assert.True(await Channels.WaitAsync(() => _sessions.GetRunningSessionsAsync(default).Result.Count == 0, TimeSpan.FromSeconds(10)));
        Assert.Null(manager.GetRunningSession(schedule.Id));
        Assert.Equal(SessionStatus.Processed, (await _sessions.GetPersonCheckpointSessionAsync(stale.ID, default)).Status);
    }

    [Fact]
    public async Task A_running_session_of_a_deleted_schedule_is_ended_at_start()
    {
        var schedule = await _schedules.CreateAsync(new PersonCheckpointSchedule
        {
            Id = Guid.NewGuid(), Channel = ChannelMarker.Detect(Marker), Start = TimeSpan.Zero, End = TimeSpan.Zero, IsDeleted = true,
        }, default);
        await _sessions.CreateSessionAsync(new CreatePersonCheckpointEventRequest(DateTime.Now)
        {
            Channel = Marker, Schedule = schedule, ScheduleId = schedule.Id,
        }, default);

        Manager();

        Assert.True(await Channels.WaitAsync(() => _sessions.GetRunningSessionsAsync(default).Result.Count == 0, TimeSpan.FromSeconds(10)));
    }

    public void Dispose()
    {
        foreach (var disposable in _disposables)
            disposable.Dispose();
        Directory.Delete(_directory, true);
    }
}
