using TelreRex.Analytics.Sources.TelreRex;

namespace TelreRex.Analytics.Sources.Tests;

/// <summary>
/// The realtime frame queue of the configuration GUI's player: video frames with their depth frames.
/// </summary>
public class SyncImageQueueTests
{
    private static readonly DateTime Start = new(2026, 1, 1);

    private sealed record Frame(double Seconds, bool IsKeyFrame = false) : IFrameQueueItem
    {
        public DateTime Timestamp => Start.AddSeconds(Seconds);
    }

    private sealed record Depth(double Seconds) : IFrameQueueItem
    {
        public bool IsKeyFrame => false;
        public DateTime Timestamp => Start.AddSeconds(Seconds);
    }

    private static int ByTime(Frame frame, Depth depth) => frame.Timestamp.CompareTo(depth.Timestamp);

    [Fact]
    public void Once_depth_frames_come_each_frame_is_handed_out_with_the_depth_of_its_time_and_unmatched_ones_are_dropped()
    {
        var queue = new SyncImageQueue<Frame, Depth>();
        foreach (var seconds in new[] { 0, 1, 2 })
            queue.Enqueue(new Frame(seconds, seconds == 0));
        queue.Enqueue(new Depth(1));
        queue.Enqueue(new Depth(2));
        queue.Enqueue(new Depth(3));

        Assert.True(queue.TryDequeue(out var frame, out var depth, ByTime));
        Assert.Equal((1d, 1d), (frame.Seconds, depth!.Seconds));
        Assert.True(queue.TryDequeue(out frame, out depth, ByTime));
        Assert.Equal((2d, 2d), (frame.Seconds, depth!.Seconds));
        Assert.False(queue.TryDequeue(out _, out _, ByTime));
        Assert.Equal(1, queue.CountDeletedFrame);
    }

    [Fact]
    public void A_queue_that_lags_past_its_delay_skips_to_its_newest_key_frame()
    {
        var queue = new SyncImageQueue<Frame, Depth> { MaxRealtimeDelay = TimeSpan.FromSeconds(1) };
        queue.Enqueue(new Frame(0, true));
        queue.Enqueue(new Frame(0.5));
        queue.Enqueue(new Frame(2, true));
        queue.Enqueue(new Frame(2.5));

        Assert.Equal(TimeSpan.FromSeconds(2.5), queue.TimeDifference);
        Assert.True(queue.TryDequeue(out var frame, out _, ByTime));
        Assert.Equal(2, frame.Seconds);
        Assert.True(queue.TryDequeue(out frame, out _, ByTime));
        Assert.Equal(2.5, frame.Seconds);
        Assert.Equal(2, queue.CountDeletedFrame);
    }

    [Fact]
    public void Key_frames_handed_out_in_pairs_leave_a_lag_drop_its_newest_key_frame()
    {
        var queue = new SyncImageQueue<Frame, Depth> { MaxRealtimeDelay = TimeSpan.FromSeconds(1) };
        queue.Enqueue(new Frame(0, true));
        queue.Enqueue(new Depth(0));
        Assert.True(queue.TryDequeue(out _, out _, ByTime));

        // Paired, the queue drops past six delays of lag: here 9 s is 8 s ahead of 1 s.
        foreach (var frame in new[] { new Frame(1), new Frame(2, true), new Frame(3), new Frame(9) })
            queue.Enqueue(frame);
        queue.Enqueue(new Depth(2));

        Assert.True(queue.TryDequeue(out var kept, out var depth, ByTime));
        Assert.Equal((2d, 2d), (kept.Seconds, depth!.Seconds));
        Assert.Equal(1, queue.CountDeletedFrame);
    }
}
