using TelreRex.Play.Video;
using Xunit;

namespace TelreRex.Play.Tests;

public class SynchronizerTests
{
    private static readonly DateTime Start = new(2024, 5, 1, 10, 0, 0);

    private static VideoMessage Frame(int milliseconds) => new() { Timestamp = Start.AddMilliseconds(milliseconds) };

    private static TimeSpan Ms(double milliseconds) => TimeSpan.FromMilliseconds(milliseconds);

    [Fact]
    public void ArchiveWaitsScaleWithSpeedCarryLatenessAndStopAtTheLimit()
    {
        var clock = new ManualClock();
        var synchronizer = new ClockBasedArchiveSynchronizer<VideoMessage>(clock, m => m.Timestamp) { Speed = 2 };

        Assert.Equal(TimeSpan.Zero, synchronizer.GetWaitTime(Frame(0)));
        clock.Now += Ms(5);
        Assert.Equal(Ms(15), synchronizer.GetWaitTime(Frame(40)));
        // The frame at 40 ms is shown 45 ms late: the next one is due already, the one after waits
        // only until its own time.
        clock.Now += Ms(15 + 45);
        Assert.Equal(TimeSpan.Zero, synchronizer.GetWaitTime(Frame(80)));
        Assert.Equal(Ms(15), synchronizer.GetWaitTime(Frame(160)));
        clock.Now += Ms(15);
        Assert.Equal(TimeSpan.FromSeconds(3), synchronizer.GetWaitTime(Frame(60_000)));

        Assert.Throws<ArgumentOutOfRangeException>(() => synchronizer.Speed = 0);
    }

    [Fact]
    public void CatchingSynchronizerShortensEachWaitWhileTheSourceLags()
    {
        var clock = new ManualClock();
        var delay = TimeSpan.Zero;
        var synchronizer = new CatchingSynchronizer(new ClockBasedRealtimeSynchronizer(clock), new Corrector(() => delay));

        Assert.Equal(TimeSpan.Zero, synchronizer.GetWaitTime(Frame(0)));
        Assert.Equal(Ms(40), synchronizer.GetWaitTime(Frame(40)));
        clock.Now += Ms(40);
        delay = Ms(200);
        Assert.Equal(Ms(35), synchronizer.GetWaitTime(Frame(80)));
        clock.Now += Ms(35);
        Assert.Equal(Ms(35), synchronizer.GetWaitTime(Frame(120)));
        synchronizer.Reset();
        Assert.Equal(TimeSpan.Zero, synchronizer.GetWaitTime(Frame(10_000)));
    }

    private sealed class Corrector(Func<TimeSpan> delay) : ITimeCorrector
    {
        public TimeSpan GetCurrentDelay() => delay();
    }
}
