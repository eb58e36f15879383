using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core.Tests;

/// <summary>
/// A channel of external events: what its event source pushes (a video server's events, parsed by
/// the domination parser) comes out of the external event source and the channel's pipeline as
/// frame results.
/// </summary>
public sealed class ExternalEventsTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-external-").FullName;
    private readonly ExternalEventService _events = new();
    private readonly CollectingConsumer _consumer = new();
    private readonly ConfigurationManager _configuration;

    public ExternalEventsTests()
    {
        _configuration = new ConfigurationManager(Path.Combine(_directory, "channels.json"), null, new ServerInformation(),
            NullLogger<ConfigurationManager>.Instance);
        _configuration.TryUpdate(new ServerConfig
        {
            Channels = new Dictionary<int, Channel>
            {
                [2] = new()
                {
                    Name = "Gate", Source = new SourceSection { Uri = "telrerex://127.0.0.1:9000/cams/4" },
                    ExternalSourceSettings = new ExternalSourceSettings(new[] { "ClassCounter" }, EventSourceType.VideoServer),
                }
            }
        });
    }

    private ExternalEventsPipeline CreatePipeline(DateTime? expiresAt)
    {
        var factory = new AutoWiringAnalyticsFactory(type =>
            type == typeof(IExternalEventService) ? _events : type == typeof(IConfigurationProvider) ? _configuration : null);
        var channel = _configuration.Channels[2];
        Assert.True(factory.IsAnalyticsResultSource(channel));
        return new ExternalEventsPipeline(NullLoggerFactory.Instance, factory, new ChannelMarkerService(), _configuration,
            new InMemoryImagesService()) { AnalyticsChannelID = 2, ExpiresAt = expiresAt };
    }

    /// <summary>
    /// Pushes a video server's event for channel 2 until the pipeline has taken one (the source
    /// listens once the pipeline runs) or the time is up.
    /// </summary>
    private async Task PushUntilAsync(Func<bool> taken, TimeSpan timeout)
    {
        var parsed = new AnalyticsEventFactory().Create(new DominationEventDTO(DateTime.Now, typeof(MaxClassViolatedEvent),
            "count=7;objectclass=human", null), new DominationEventParser());
        await Channels.WaitAsync(() =>
        {
            _events.PushAsync("2", parsed).AsTask().Wait();
            return taken();
        }, timeout);
    }

    [Fact]
    public async Task A_pushed_event_comes_out_of_its_channel_pipeline()
    {
        using var pipeline = CreatePipeline(null);
        using var bus = new MessageBus(new[] { _consumer }, NullLogger<IMessageBus>.Instance);
        using (bus.Link(pipeline.Configure(_configuration.Channels[2])))
        {
            _ = pipeline.RunAsync();
            await PushUntilAsync(() => _consumer.Messages.Count > 0, TimeSpan.FromSeconds(10));
            pipeline.Shutdown();
        }

        var result = Assert.IsType<ImagedFrameResult>(((ChannelBusMessage)_consumer.Messages[0]).FrameResult);
        Assert.Equal(2, result.ChannelID);
        var violated = Assert.IsType<MaxClassViolatedEvent>(Assert.Single(result.Events));
        Assert.Equal(7, violated.Value);
        Assert.Equal(ObjectClassType.Human, violated.ClassType);
    }

    [Fact]
    public async Task After_the_licence_expires_the_pushed_events_are_dropped()
    {
        using var pipeline = CreatePipeline(DateTime.Now.AddMinutes(-1));
        using var bus = new MessageBus(new[] { _consumer }, NullLogger<IMessageBus>.Instance);
        using (bus.Link(pipeline.Configure(_configuration.Channels[2])))
        {
            _ = pipeline.RunAsync();
            await PushUntilAsync(() => false, TimeSpan.FromMilliseconds(500));
            pipeline.Shutdown();
        }

        Assert.Empty(_consumer.Messages);
    }

    [Fact]
    public void The_domination_parser_skips_motion_and_reads_plates_from_the_description()
    {
        var parser = new DominationEventParser();

        Assert.Null(parser.Parse(new DominationEventDTO(DateTime.Now, typeof(MotionDetectedEvent), "count=1", null)));
        var plate = parser.Parse(new DominationEventDTO(DateTime.Now, typeof(LicensePlateRecognizedEvent),
            "platetext=a123bc;objectclass=car;snapshotpath=/tmp/a=b.jpg", new System.Drawing.RectangleF(1, 2, 3, 4)));
        Assert.Equal("A123BC", plate.DescriptionData.Number);
        Assert.Equal(ObjectClassType.Vehicle, plate.DescriptionData.ClassType);
        Assert.Equal("/tmp/a=b.jpg", plate.DescriptionData.SnapshotPath);
        Assert.Equal(new System.Drawing.RectangleF(1, 2, 3, 4), plate.GeneralData.BoundingBox);
    }

    [Fact]
    public async Task A_push_waiting_on_a_full_queue_ends_once_its_reader_stops()
    {
        var reader = _events.PopAsync("5", CancellationToken.None).GetAsyncEnumerator();
        var read = reader.MoveNextAsync();
        var pushed = new AggregatedEvent(null, null);
        for (var i = 0; i < 101; i++)
            await _events.PushAsync("5", pushed);
        Assert.True(await read);
        var waiting = _events.PushAsync("5", pushed).AsTask();

        await reader.DisposeAsync();

        Assert.Same(waiting, await Task.WhenAny(waiting, Task.Delay(5000)));
    }

    public void Dispose() => Directory.Delete(_directory, true);
}
