using System.Drawing;
using TelreRex.Codec.Tests;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using Xunit;

namespace TelreRex.Play.Tests;

public class VideoPipelineTests
{
    /// <summary>
    /// Lets each wait it hands out pass on the manual clock, as it passes for real in the pipeline.
    /// </summary>
    private sealed class WaitsOnClock(ITimeSynchronizer<IVideoMessage> inner, ManualClock clock) : ITimeSynchronizer<IVideoMessage>
    {
        public List<TimeSpan> Waits { get; } = [];

        public TimeSpan GetWaitTime(IVideoMessage element)
        {
            var wait = inner.GetWaitTime(element);
            Waits.Add(wait);
            clock.Now += wait;
            return wait;
        }

        public void Reset() => inner.Reset();
    }

    [Fact]
    public async Task FramesAreDecodedAndRenderedInOrderPacedByTheirTimestamps()
    {
        var start = new DateTime(2024, 5, 1, 10, 0, 0);
        var messages = Media.RedH264(Media.NewFolder(), 0.4).Select((unit, i) => new VideoMessage
        {
            Timestamp = start.AddMilliseconds(40 * i),
            Data = FrameDataFactory.FromBytes(unit),
            IsKeyFrame = Media.IsKeyFrame(unit),
        }).ToList();
        var clock = new ManualClock();
        var synchronizer = new WaitsOnClock(new ClockBasedRealtimeSynchronizer(clock), clock);
        var target = new RenderTarget(new Size(80, 60));
        var pipeline = new RealtimeVideoPipeline<byte[], Bgra>(new FrameSource(messages), synchronizer, new Renderer(), new DecoderService());

        pipeline.Start(target);
        var rendered = new List<FrameRenderingData<byte[]>>();
        foreach (var _ in messages)
            rendered.Add(await target.Rendered.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(30)));
        var snapshot = pipeline.CreateVideoSnapshot(target);
        await pipeline.StopAsync();

        Assert.Equal(messages.Select(m => m.Timestamp), rendered.Select(r => r.FrameTimestamp));
        Assert.Equal([TimeSpan.Zero, ..Enumerable.Repeat(TimeSpan.FromMilliseconds(40), messages.Count - 1)], synchronizer.Waits);
        Assert.All(rendered, frame =>
        {
            Assert.Equal(new Size(160, 120), frame.OriginalImageSize);
            Assert.Equal(80 * 60 * 4, frame.Image.Length); // grabbed at the size the target asks for
            var pixel = frame.Image.AsSpan((30 * 80 + 40) * 4, 3).ToArray();
            Assert.True(pixel[0] < 30 && pixel[1] < 30 && pixel[2] > 220, $"BGR {pixel[0]},{pixel[1]},{pixel[2]}");
        });
        Assert.Same(messages[^1], snapshot.VideoMessage);
        Assert.Equal(160 * 120 * 4, snapshot.Image.Length);
    }

    [Fact]
    public async Task AStateCheckingMessageReachesTheRenderTarget()
    {
        var position = new DateTime(2024, 5, 1, 10, 0, 0);
        var check = new VideoMessage { Timestamp = position, MessageType = ChannelMessageType.OutdateStateChecking };
        var target = new RenderTarget(new Size(80, 60));
        var pipeline = new RealtimeVideoPipeline<byte[], Bgra>(new FrameSource([check]), new ClockBasedRealtimeSynchronizer(new ManualClock()),
            new Renderer(), new DecoderService());

        pipeline.Start(target);
        var checkedPosition = await target.Checked.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(30));
        await pipeline.StopAsync();

        Assert.Equal(position, checkedPosition);
    }
}
