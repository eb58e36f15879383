using Microsoft.Extensions.Logging.Abstractions;

namespace TelreRex.Analytics.Core.Tests;

public class PipelineTests
{
    private static (AnalyticsPipeline Pipeline, ChannelMarkerService Markers) CreatePipeline()
    {
        var markers = new ChannelMarkerService();
        var pipeline = new AnalyticsPipeline(new VideoSourceService(markers), NullLoggerFactory.Instance,
            new AutoWiringAnalyticsFactory(_ => null)) { AnalyticsChannelID = 3 };
        return (pipeline, markers);
    }

    [Fact]
    public async Task Frames_go_from_the_source_through_the_processor_to_the_bus()
    {
        var (pipeline, markers) = CreatePipeline();
        var consumer = new CollectingConsumer();
        using var bus = new MessageBus(new[] { consumer }, NullLogger<IMessageBus>.Instance);
        using (pipeline)
        using (bus.Link(pipeline.Configure(Channels.OfFrames(5))))
        {
            _ = pipeline.RunAsync();
            Assert.True(await Channels.WaitAsync(() => consumer.Messages.Count > 0, TimeSpan.FromSeconds(10)));
            pipeline.Shutdown();
        }

        var result = Assert.IsType<ChannelBusMessage>(consumer.Messages[0]).FrameResult;
        Assert.Equal(3, result.ChannelID);
        Assert.True(result.WasProcessed);
        Assert.IsType<MotionDetectedEvent>(Assert.Single(result.Events));
        Assert.Equal("testframes://5/", markers.GetMarker("3").AsString());
    }

    [Fact]
    public async Task After_the_licence_expires_no_frame_is_processed()
    {
        var (pipeline, _) = CreatePipeline();
        pipeline.ExpiresAt = DateTime.Now.AddMinutes(-1);
        var consumer = new CollectingConsumer();
        using var bus = new MessageBus(new[] { consumer }, NullLogger<IMessageBus>.Instance);
        using (pipeline)
        using (bus.Link(pipeline.Configure(Channels.OfFrames(5))))
        {
            _ = pipeline.RunAsync();
            await Task.Delay(500);
            pipeline.Shutdown();
        }

        Assert.Empty(consumer.Messages);
    }

    [Fact]
    public async Task Disposing_frees_the_source_only_after_its_QueryFrame_returns()
    {
        var (pipeline, _) = CreatePipeline();
        var channel = Channels.OfFrames(0);
        channel.Source.Uri = "blocking://1";
        pipeline.Configure(channel);
        var source = (BlockingFakeSource)pipeline.MediaSource;
        _ = pipeline.RunAsync();
        Assert.True(source.Entered.Wait(TimeSpan.FromSeconds(10)));

        var disposing = Task.Run(pipeline.Dispose);
        await Task.Delay(200);
        source.Release.Set();
        await disposing.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.False(source.DisposedInsideQuery);
    }
}
