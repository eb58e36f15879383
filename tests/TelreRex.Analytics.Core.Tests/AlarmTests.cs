using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.AlarmEvents;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Tests;

/// <summary>
/// Code alarm rules as the start joins them: conditions, codes and channel groups in the store,
/// checked by the message bus on each frame's events.
/// </summary>
public sealed class AlarmTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-alarms-").FullName;
    private readonly CollectingConsumer _consumer = new();
    private readonly CodeAlarmEventsChecker _codes;
    private readonly CompositeAlarmEventsChecker _alarms;
    private readonly AlarmCheckingMessageBus _bus;
    private readonly BufferBlock<FrameResult> _frames = new();

    public AlarmTests()
    {
        var db = $"Data Source={Path.Combine(_directory, "analytics.db")};Pooling=False";
        var channelsGroups = new SqliteRepository<ChannelsGroup, ChannelsGroup>(db, "channels-group", g => g.Id, g => g);
        var codes = new SqliteRepository<AlarmCodeDetailed, AlarmCode>(db, "alarm-code", c => c.Id, c => c);
        var conditions = new SqliteRepository<CodeAlarmCondition, AlarmConditionDescription>(db, "code-alarm-condition", c => c.Id, c => c);

        var gate = new ChannelsGroup(Guid.NewGuid(), "Gate", null);
        var staff = new CodesGroup(Guid.NewGuid(), "Staff", null);
        channelsGroups.CreateAsync(gate, default).Wait();
        codes.CreateAsync(new AlarmCodeDetailed(Guid.NewGuid(), "Pass 7", "PASS-7", null, new[] { staff }), default).Wait();
        conditions.CreateAsync(new CodeAlarmCondition(Guid.NewGuid(), "Staff at the gate", null, "& intersect intersect",
            new[] { staff }, new[] { gate }), default).Wait();

        var configuration = new ConfigurationManager(Path.Combine(_directory, "channels.json"), null, new ServerInformation(),
            NullLogger<ConfigurationManager>.Instance);
        configuration.TryUpdate(new ServerConfig
        {
            Channels = new Dictionary<int, Channel> { [1] = Channels.OfFrames(0) with { ChannelsGroupsIds = new[] { gate.Id } } }
        });

        _codes = new CodeAlarmEventsChecker(codes, conditions, NullLogger<CodeAlarmEventsChecker>.Instance);
        _alarms = new CompositeAlarmEventsChecker(configuration, channelsGroups, _codes, NullLogger<CompositeAlarmEventsChecker>.Instance);
        _bus = new AlarmCheckingMessageBus(new[] { _consumer }, _alarms, NullLogger<IMessageBus>.Instance);
        _bus.Link(_frames);
    }

    private static FrameResult FrameWithCode(string text) =>
        new(new VideoFrame(RasterImage.CreateBgr24(16, 16)), true, Array.Empty<AnalyticsObject>(),
            new AnalyticsEvent[] { new CodeRecognizedEvent { Text = text, EventTime = DateTime.Now } }) { ChannelID = 1 };

    /// <summary>
    /// Sends a frame with the code and returns the alarms of the reply. The checkers load their
    /// rules in the background, so when an alarm is expected frames are sent until one comes.
    /// </summary>
    private async Task<IReadOnlyList<InfoEventBase>> AlarmsOfAsync(string code, bool expectAlarm)
    {
        var sent = _consumer.Messages.Count;
        _frames.Post(FrameWithCode(code));
        IReadOnlyList<InfoEventBase> alarms = null;
        await Channels.WaitAsync(() =>
        {
            if (_consumer.Messages.Count == sent)
                return false;
            alarms = ((ChannelBusMessage)_consumer.Messages.Last()).AlarmEvents;
            if (!expectAlarm || alarms.Count > 0)
                return true;
            sent = _consumer.Messages.Count;
            _frames.Post(FrameWithCode(code));
            return false;
        }, TimeSpan.FromSeconds(10));
        return alarms;
    }

    [Fact]
    public async Task A_known_code_in_a_channel_of_the_condition_raises_its_alarm()
    {
        var alarm = Assert.IsType<CodeAlarmEvent>(Assert.Single(await AlarmsOfAsync("PASS-7", expectAlarm: true)));

        Assert.Equal("Staff at the gate", alarm.AlarmCondition.Name);
        Assert.Equal("Pass 7", alarm.AlarmCode.Name);
        Assert.Equal(1, alarm.ChannelID);
    }

    [Fact]
    public async Task An_unknown_code_raises_no_alarm_of_an_intersect_condition()
    {
        await AlarmsOfAsync("PASS-7", expectAlarm: true);

        Assert.Empty(await AlarmsOfAsync("VISITOR-1", expectAlarm: false));
        var checkedFrame = ((ChannelBusMessage)_consumer.Messages.Last()).FrameResult;
        Assert.Equal("VISITOR-1", Assert.IsType<CodeRecognizedEvent>(Assert.Single(checkedFrame.Events)).Text);
    }

    public void Dispose()
    {
        _bus.Dispose();
        _alarms.Dispose();
        _codes.Dispose();
        Directory.Delete(_directory, true);
    }
}
