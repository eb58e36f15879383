using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using OpenCvSharp;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core.Services;
using TelreRex.Analytics.Sources.TelreRex;
using TelreRex.Analytics.Sources.Visualizer;
using VideoServer;

namespace TelreRex.Analytics.Sources.Tests;

/// <summary>
/// A channel of a video server's events, as the analytics server runs it: the external event
/// source (found by the channel's scheme) has the recorder's events source made for it, and the
/// channel's external events pipeline hands its frame results to the message bus.
/// </summary>
public sealed class ExternalChannelTests : IDisposable
{
    private const int ChannelId = 3;
    private readonly string _folder = Media.NewFolder();
    private readonly VideoServerStandIn _server;
    private readonly ExternalEventService _events = new();
    private readonly ConfigurationManager _configuration;

    public ExternalChannelTests()
    {
        var data = Path.Combine(_folder, "server.txt");
        File.WriteAllLines(data, new[]
        {
            "setting server.inn=1234567890", "setting server.video.version=\"5.2.0.0\"", "setting server.hpro=1",
            "setting rkey=\"0\"", "setting server.time=0", "setting video.inputs=2", "setting video.ipcams=2",
            "setting video.input.[1].enabled=1", "setting server.access.read=1", "user root root 101",
        });
        _server = new VideoServerStandIn(data);
        _server.Start();
        _configuration = new ConfigurationManager(Path.Combine(_folder, "channels.json"), null, new ServerInformation(),
            NullLogger<ConfigurationManager>.Instance);
        _configuration.TryUpdate(new ServerConfig
        {
            Channels = new Dictionary<int, Channel>
            {
                [ChannelId] = new()
                {
                    Name = "Gate", Source = new SourceSection { Uri = $"telrerex://root:root@127.0.0.1:{_server.Port}/1" },
                    ExternalSourceSettings = new ExternalSourceSettings(new[] { "FireDetector" }, EventSourceType.VideoServer),
                }
            }
        });
    }

    /// <summary>
    /// The channel's pipeline over the bus that hands its results to the consumer.
    /// </summary>
    private async Task RunAsync(IFrameResultProcessor consumer, Func<bool> until)
    {
        var eventSources = EventSources(new VideoSourceService(new ChannelMarkerService()));
        var factory = Plugins.Factory(type => type == typeof(IExternalEventService) ? _events
            : type == typeof(IConfigurationProvider) ? _configuration
            : type == typeof(IDominationEventsSourceFactory) ? eventSources : null);
        using var pipeline = new ExternalEventsPipeline(NullLoggerFactory.Instance, factory, new ChannelMarkerService(), _configuration, null)
        {
            AnalyticsChannelID = ChannelId
        };
        using var bus = new MessageBus(new[] { consumer }, NullLogger<IMessageBus>.Instance);
        using (bus.Link(pipeline.Configure(_configuration.Channels[ChannelId])))
        {
            _ = pipeline.RunAsync();
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!until() && DateTime.UtcNow < end)
                await Task.Delay(100);
            pipeline.Shutdown();
        }
    }

    private DominationEventsSourceFactory EventSources(IVideoSourceService videoSources)
    {
        var services = new ServiceCollection().AddHttpClient().BuildServiceProvider();
        return new DominationEventsSourceFactory(NullLoggerFactory.Instance, new AnalyticsEventFactory(),
            new CameraSourceService(services.GetRequiredService<IHttpClientFactory>()), videoSources,
            _events, new HardwareCapabilityService(), new EventToDetectorMappingService(), new DominationEventsTypeDictionary());
    }

    [Fact]
    public void A_disposed_events_source_gives_its_channels_video_source_up_to_the_next_one()
    {
        var videoSources = new VideoSourceService(new ChannelMarkerService());
        var eventSources = EventSources(videoSources);
        var first = eventSources.Create(ChannelId, _configuration.Channels[ChannelId]);
        var firstVideo = videoSources.Find(ChannelId);
        first.Dispose();
        using var second = eventSources.Create(ChannelId, _configuration.Channels[ChannelId]);

        Assert.NotNull(firstVideo);
        Assert.NotNull(videoSources.Find(ChannelId));
        Assert.NotSame(firstVideo, videoSources.Find(ChannelId));
    }

    [Fact]
    public async Task The_recorders_events_of_the_channels_detectors_come_out_of_its_pipeline()
    {
        var consumer = new Collecting();
        await RunAsync(consumer, () =>
        {
            // The smoke detector is not among the channel's modules.
            _server.RaiseAnalyticsEvent(1, (byte)AnalyticsEventType.SmokeDetected, "");
            _server.RaiseAnalyticsEvent(1, (byte)AnalyticsEventType.FireDetected, "");
            return consumer.Results.Count >= 3;
        });

        Assert.True(consumer.Results.Count >= 3);
        Assert.All(consumer.Results, r =>
        {
            Assert.Equal(ChannelId, r.ChannelID);
            Assert.IsType<FireDetectedEvent>(Assert.Single(r.Events));
        });
    }

    /// <summary>
    /// Needs an X display (.ci/run starts Xvfb): the visualizer shows each channel in a window.
    /// </summary>
    [Fact]
    public async Task A_channels_frames_show_in_its_window_and_the_test_card_once_it_falls_silent()
    {
        var snapshot = Media.Make(Media.Pattern(1), Path.Combine(_folder, "snapshot.png"));
        var shown = (Width: 0, Height: 0);
        bool Shows(int width, int height)
        {
            try
            {
                var size = Cv2.GetWindowImageRect($"Channel #{ChannelId}").Size;
                shown = (size.Width, size.Height);
            }
            catch (OpenCVException)
            {
            }
            return shown.Width * height == shown.Height * width && shown.Width > 0;
        }

        var pushed = new AnalyticsEventFactory().Create(new DominationEventDTO(DateTime.Now, typeof(FireDetectedEvent),
            "snapshotpath=" + snapshot, null), new DominationEventParser());
        await RunAsync(new FrameResultVisualizer(), () =>
        {
            _events.PushAsync(ChannelId.ToString(), pushed).AsTask().Wait();
            return Shows(160, 120);
        });
        Assert.Equal((160, 120), shown);

        // No result for five seconds: the test card, 640 by 360.
        var end = DateTime.UtcNow.AddSeconds(15);
        while (!Shows(640, 360) && DateTime.UtcNow < end)
            await Task.Delay(100);
        Assert.True(Shows(640, 360), $"shown {shown}");
    }

    private sealed class Collecting : IFrameResultProcessor
    {
        public List<FrameResult> Results { get; } = new();
        public bool OnlyProcessedResults => false;
        public int InboundCapacity => 100;

        public void Process(IBusMessage message)
        {
            lock (Results)
                Results.Add(((ChannelBusMessage)message).FrameResult);
        }
    }

    public void Dispose() => _server.Dispose();
}
