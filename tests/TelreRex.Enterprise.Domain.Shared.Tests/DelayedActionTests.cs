using Xunit;

namespace TelreRex.Enterprise.Domain.Shared.Tests;

public class DelayedActionTests
{
    [Fact]
    public async Task ABurstOfCallsRunsTheActionOnceAfterTheLastCall()
    {
        var runs = 0;
        using var action = new DelayedAction(() => Interlocked.Increment(ref runs), TimeSpan.FromMilliseconds(200));

        for (var i = 0; i < 5; i++)
        {
            action.Invoke();
            await Task.Delay(50);
        }
        Assert.Equal(0, Volatile.Read(ref runs));

        await Task.Delay(600);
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
