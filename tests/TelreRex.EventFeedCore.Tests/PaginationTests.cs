using TelreRex.EventFeed.Common;
using Xunit;

namespace TelreRex.EventFeedCore.Tests;

public class PaginationTests
{
    private static readonly int[] Items = Enumerable.Range(0, 25).ToArray();

    [Fact]
    public async Task FirstRequestLoadsItsPagesAtOnceThenEachRequestOnePageUntilTheEnd()
    {
        var batches = new List<IReadOnlyList<int>>();
        var pagination = new Pagination<int>((page, _) => { batches.Add(page); return Task.CompletedTask; }, 2, 10, Enumerable.Range(0, 35).ToList());

        await pagination.GetFirstEventsAsync(CancellationToken.None);
        await pagination.GetNextEventsAsync(CancellationToken.None);
        Assert.Equal(2, batches.Count);
        await pagination.GetNextEventsAsync(CancellationToken.None);
        await pagination.GetNextEventsAsync(CancellationToken.None);

        Assert.Equal(3, batches.Count);
        Assert.Equal(Enumerable.Range(0, 20), batches[0]);
        Assert.Equal(Enumerable.Range(20, 10), batches[1]);
        Assert.Equal(Enumerable.Range(30, 5), batches[2]);
    }

    [Fact]
    public async Task RequestsDuringALoadAreServedAfterItWithoutOverlap()
    {
        var release = new TaskCompletionSource();
        var running = 0;
        var maxRunning = 0;
        var batches = new List<IReadOnlyList<int>>();
        var pagination = new Pagination<int>(async (page, _) =>
        {
            maxRunning = Math.Max(maxRunning, Interlocked.Increment(ref running));
            if (batches.Count == 0)
                await release.Task;
            batches.Add(page);
            Interlocked.Decrement(ref running);
        }, 1, 10, Items);

        var first = pagination.GetFirstEventsAsync(CancellationToken.None);
        var queued = pagination.GetNextEventsAsync(CancellationToken.None);
        Assert.True(queued.IsCompleted);
        release.SetResult();
        await first;

        Assert.Equal(1, maxRunning);
        Assert.Equal(2, batches.Count);
        Assert.Equal(Enumerable.Range(10, 10), batches[1]);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task AQueuedRequestIsServedAfterAFailedLoadAndLaterOnesAfterACancelledPause(bool cancel)
    {
        var release = new TaskCompletionSource();
        var batches = new List<IReadOnlyList<int>>();
        var pagination = new Pagination<int>(async (page, _) =>
        {
            batches.Add(page);
            if (batches.Count == 1)
            {
                await release.Task;
                throw new InvalidOperationException();
            }
        }, 1, 10, Items);
        using var cts = new CancellationTokenSource();

        var first = pagination.GetFirstEventsAsync(cts.Token);
        _ = pagination.GetNextEventsAsync(cts.Token);
        if (cancel)
            cts.Cancel();
        release.SetResult();

        await Assert.ThrowsAsync(cancel ? typeof(TaskCanceledException) : typeof(InvalidOperationException), () => first);
        if (cancel)
            await pagination.GetNextEventsAsync(CancellationToken.None);
        Assert.Equal(2, batches.Count);
    }

    [Fact]
    public void PaginatorRoundsPagesUpAndHasNoPageForNoItems()
    {
        var paginator = new Paginator<int>(Items, 10);
        Assert.Equal(3, paginator.PageCount);

        var empty = new Paginator<int>([], 10);
        Assert.False(empty.NextPage());
        Assert.Empty(new Pagination<int>((_, _) => Task.CompletedTask, 1, 10, []).GetAllPages());
    }
}
