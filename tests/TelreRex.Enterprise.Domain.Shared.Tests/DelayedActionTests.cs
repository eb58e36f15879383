using Xunit;

namespace TelreRex.Enterprise.Domain.Shared.Tests;

public class DelayedActionTests
{
    [Fact]
    public async Task ABurstOfCallsRunsTheActionOnceAfterTheLastCall()
    {
        var runs = 0;
        using var action = new DelayedAction(() => Interlocked.Increment(ref runs), TimeSpan.FromMilliseconds(500));

        for (var i = 0; i < 5; i++)
            action.Invoke();
        Assert.Equal(0, Volatile.Read(ref runs));

        var waited = System.Diagnostics.Stopwatch.StartNew();
        while (Volatile.Read(ref runs) == 0 && waited.Elapsed < TimeSpan.FromSeconds(10))
            await Task.Delay(20);
        await Task.Delay(1000);
        Assert.Equal(1, Volatile.Read(ref runs));
    }

    [Fact]
    public async Task DisposeDropsAPendingRun()
    {
        var runs = 0;
        var action = new DelayedAction(() => Interlocked.Increment(ref runs), TimeSpan.FromMilliseconds(100));
        action.Invoke();
        action.Dispose();
        action.Invoke();

        await Task.Delay(400);
        Assert.Equal(0, Volatile.Read(ref runs));
    }
}
