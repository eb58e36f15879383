/*
 * Merges several sequences, each assumed ordered by the comparison, into one ordered sequence, in
 * async and sync forms. One enumerator per source waits on its current item. Each step yields the
 * smallest current item and advances only that source. The finally block disposes enumerators left
 * over when the caller stops early.
 */
using System.Runtime.CompilerServices;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public static class SortAsyncLinq
{
    public static async IAsyncEnumerable<T> GetSortedStreamAsync<T>(
        this IEnumerable<IAsyncEnumerable<T>> streams,
        Comparison<T> comparison,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Stays null until enumerators exist, so finally knows whether anything needs disposing.
        List<IAsyncEnumerator<T>>? activeEnumerators = null;

        try
        {
            activeEnumerators = streams.Select(x => x.GetAsyncEnumerator(cancellationToken)).ToList();

            for (var i = 0; i < activeEnumerators.Count; i++)
            {
                // Primes every source and disposes and drops the empty ones; i-- keeps the index
                // on the item that shifted into slot i.
                if (!await activeEnumerators[i].MoveNextAsync().ConfigureAwait(false))
                {
                    await activeEnumerators[i].DisposeAsync().ConfigureAwait(false);
                    activeEnumerators.RemoveAt(i);
                    i--;
                }
            }

            while (activeEnumerators.Count > 0)
            {
                // After sorting, slot 0 holds the smallest current item; for currents 3, 1, 2 the
                // source at 1 is yielded first and then advanced.
                activeEnumerators.Sort((x, y) => comparison(x.Current, y.Current));
                yield return activeEnumerators[0].Current;

                // If the yielded source ends, it is disposed and removed here, so finally never
                // disposes it twice.
                if (!await activeEnumerators[0].MoveNextAsync().ConfigureAwait(false))
                {
                    await activeEnumerators[0].DisposeAsync().ConfigureAwait(false);
                    activeEnumerators.RemoveAt(0);
                }
            }
        }
        finally
        {
            // Covers early exit, cancellation and exceptions.
            if (activeEnumerators != null)
                foreach (var enumerator in activeEnumerators)
                    await enumerator.DisposeAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Same merge as the async version, using synchronous enumerators.
    /// </summary>
    public static IEnumerable<T> GetSortedStream<T>(
        this IEnumerable<IEnumerable<T>> streams,
        Comparison<T> comparison)
    {
        List<IEnumerator<T>>? activeEnumerators = null;

        try
        {
            activeEnumerators = streams.Select(x => x.GetEnumerator()).ToList();

            for (var i = 0; i < activeEnumerators.Count; i++)
            {
                if (!activeEnumerators[i].MoveNext())
                {
                    activeEnumerators[i].Dispose();
                    activeEnumerators.RemoveAt(i);
                    i--;
                }
            }

            while (activeEnumerators.Count > 0)
            {
                activeEnumerators.Sort((x, y) => comparison(x.Current, y.Current));
                yield return activeEnumerators[0].Current;

                if (!activeEnumerators[0].MoveNext())
                {
                    activeEnumerators[0].Dispose();
                    activeEnumerators.RemoveAt(0);
                }
            }
        }
        finally
        {
            if (activeEnumerators != null)
                foreach (var enumerator in activeEnumerators)
                    enumerator.Dispose();
        }
    }
}
