/*
 * Selects which of several archive channels should deliver the next frame. Forward and Backward
 * are shared singleton instances that subclasses can hand out. The static helpers are building
 * blocks for subclasses. GetSubsWithFrameAsync pairs each channel that has a frame with that
 * frame's timestamp. BestBy then chooses one channel from those pairs by comparing timestamps with
 * MinTimestamp or MaxTimestamp. Touch peeks every channel without waiting.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

internal abstract class NextChannelSelector : INextChannelSelector
{
    public static NextChannelSelector Forward { get; } = new ForwardNextChannelSelector();
    public static NextChannelSelector Backward { get; } = new BackwardNextChannelSelector();

    public abstract Task<ArchiveProcessing?> GetNextAsync(
        IReadOnlyList<ArchiveProcessing> channels,
        TimeSpan timeout,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// Peeks every channel synchronously and ignores the results.
    /// </summary>
    protected static void Touch(IReadOnlyList<ArchiveProcessing> channels)
    {
        foreach (var sub in channels)
        {
            sub.TryPeekFrame();
        }
    }

    /// <summary>
    /// Channels are awaited one after another, so the total wait can reach timeout times the
    /// channel count. Channels with no frame within the timeout are left out, so the result may be
    /// shorter than the input.
    /// </summary>
    protected static async Task<IReadOnlyList<(DateTime, ArchiveProcessing)>> GetSubsWithFrameAsync(
        IReadOnlyList<ArchiveProcessing> channels,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        if (channels.Count == 0)
        {
            return [];
        }
        
        var result = new List<(DateTime, ArchiveProcessing)>(channels.Count);

        foreach (var sub in channels)
        {
            var frame = await sub.TryPeekFrameAsync(timeout, cancellationToken).ConfigureAwait(false);

            if (frame != null)
            {
                var timestamp = frame.Timestamp;
                result.Add((timestamp, sub));
            }
        }

        return result;
    }

    protected static bool MinTimestamp(DateTime t1, DateTime t2) => t1 < t2;
    protected static bool MaxTimestamp(DateTime t1, DateTime t2) => t1 > t2;
    
    /// <summary>
    /// The first pair is kept while criterion(best, candidate) is true and is replaced otherwise,
    /// so ties go to the later item. For example, with MinTimestamp and timestamps 5, 3, 3, the
    /// channel of the second 3 wins. An empty collection yields default.
    /// </summary>
    protected static T2? BestBy<T1, T2>(
        IEnumerable<(T1, T2)> collection,
        Func<T1, T1, bool> criterion)
    {
        if (collection == null) throw new ArgumentNullException(nameof(collection));
        
        using var chain = collection.GetEnumerator();
        
        if (!chain.MoveNext())
        {
            return default;
        }
        
        var best = chain.Current;
        
        while (chain.MoveNext())
        {
            var item = chain.Current;

            if (criterion(best.Item1, item.Item1))
            {
                continue;
            }
            
            best = item;
        }
        
        return best.Item2;
    }
}
