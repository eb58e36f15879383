/*
 * Hands a fixed list of items to a caller-supplied async loader page by page, starting with a
 * batch of several pages. Both public loaders pass pages to AddEventsAsync, which awaits the
 * loader and then runs CheckNeedMoreAsync. A shared state field decides whether GetNextEventsAsync
 * starts a load or only queues one page, which CheckNeedMoreAsync loads after a short delay.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.Common;

public class Pagination<T>: IPagination
{
    /// <summary>
    /// Holds one of the three constants below and is changed only through Interlocked calls, so
    /// concurrent requests and finishing loads agree on whether a load is running.
    /// </summary>
    private int _needNextPageState;
    private const int NoNeed = 0;
    private const int NextRequested = 1;
    private const int IsRequesting = 2;
    
    private Func<IReadOnlyList<T>, CancellationToken, Task> LoadAndAddEventsAsync { get; }
    private Paginator<T> Paginator { get; }
    private int FirstRequestPageCount { get; }
    
    public Pagination(Func<IReadOnlyList<T>, CancellationToken, Task> loadAndAddFunc, int firstRequestPageCount, int requestDataSize, IReadOnlyList<T> allTraces)
    {
        LoadAndAddEventsAsync = loadAndAddFunc ?? throw new ArgumentNullException(nameof(loadAndAddFunc));
        FirstRequestPageCount = firstRequestPageCount;
        Paginator = new Paginator<T>(allTraces, requestDataSize);
    }
    
    public Task GetFirstEventsAsync(CancellationToken cancellationToken)
    {
        // Marks a load as running before it starts, so GetNextEventsAsync calls made during the
        // first batch queue a page instead of starting a second load.
        Interlocked.Exchange(ref _needNextPageState, IsRequesting);
        var result = new List<T>();

        // Stops early when pages run out: with 120 items, page size 50 and FirstRequestPageCount
        // 5, pages 0 to 2 are taken, the fourth NextPage returns false, and 120 items are passed
        // on.
        for (var i = 0; i < FirstRequestPageCount; i++)
        {
            if (!Paginator.NextPage())
            {
                break;
            }
            var trace = Paginator.GetCurrentPage();
            result.AddRange(trace);
        }
        return AddEventsAsync(result, cancellationToken);
    }

    private Task AddNextEventsAsync(CancellationToken cancellationToken)
    {
        if(!Paginator.NextPage())
        {
            return Task.CompletedTask;
        }
        
        var trace = Paginator.GetCurrentPage();
        return AddEventsAsync(trace, cancellationToken);
    }

    private async Task AddEventsAsync(IReadOnlyList<T> traces, CancellationToken cancellationToken)
    {
        try
        {
            await LoadAndAddEventsAsync(traces, cancellationToken).ConfigureAwait(true);
        }
        finally
        {
            // Runs even when the loader throws or is cancelled, so a queued request is still
            // picked up and the state can return to NoNeed.
            await CheckNeedMoreAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    private async Task CheckNeedMoreAsync(CancellationToken cancellationToken)
    {
        // Claims a queued request by moving NextRequested to IsRequesting; with none queued, the
        // loop tries IsRequesting to NoNeed, and a CompareExchange that finds NextRequested
        // instead sends control to the queued-page branch.
        var oldState = Interlocked.CompareExchange(ref _needNextPageState, IsRequesting, NextRequested);
        while (true)
        {
            if (oldState == IsRequesting)
            {
                oldState = Interlocked.CompareExchange(ref _needNextPageState, NoNeed, IsRequesting);
                continue;
            }
            
            if (oldState == NextRequested)
            {
                // This short pause comes before each queued page. The next page's own finally
                // starts the next check. A cancelled pause ends the state at NoNeed, as a
                // cancelled load does, so later requests still load.
                try
                {
                    await Task.Delay(100, cancellationToken).ConfigureAwait(true);
                }
                catch (OperationCanceledException)
                {
                    Interlocked.Exchange(ref _needNextPageState, NoNeed);
                    throw;
                }
                await AddNextEventsAsync(cancellationToken).ConfigureAwait(true);
                break;
            }

            if (oldState == NoNeed)
            {
                break;
            }
        }
    }

    public Task GetNextEventsAsync(CancellationToken cancellationToken)
    {
        // Any state above zero means a load is running or queued. The flag set here makes that
        // load fetch one more page; with none running, this request's load runs as IsRequesting.
        while (true)
        {
            var state = Interlocked.CompareExchange(ref _needNextPageState, IsRequesting, NoNeed);
            if (state == NoNeed)
            {
                return AddNextEventsAsync(cancellationToken);
            }
            // Retries from the top if another thread changed the state between the two
            // CompareExchange calls.
            if (Interlocked.CompareExchange(ref _needNextPageState, NextRequested, state) == state)
            {
                return Task.CompletedTask;
            }
        }
    }

    public IReadOnlyList<T> GetAllPages()
    {
        return Paginator.AllPages();
    }
}
