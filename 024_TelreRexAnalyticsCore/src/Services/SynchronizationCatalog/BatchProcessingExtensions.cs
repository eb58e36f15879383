/*
 * Runs an async operation over a sequence one item at a time, awaiting each before the next, and
 * returns how many items finished without throwing. Any exception, cancellation included, is
 * logged as a warning when a logger is given, and the loop goes on to the next item.
 */
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core.Services.SynchronizationCatalog;

internal static class BatchProcessingExtensions
{
    public static async Task<int> BatchProcessAsync<TItem>(
        this IEnumerable<TItem> items,
        Func<TItem, CancellationToken, Task> operation,
        CancellationToken ct,
        ILogger? logger)
    {
        var count = 0;

        foreach (var item in items)
        {
            try
            {
                await operation(item, ct);

                // Counted only after the operation finishes, so an empty sequence or all failures
                // give 0.
                count++;
            }
            catch (Exception e)
            {
                logger?.LogWarning(e, "Failed process item");
            }
        }

        return count;
    }

    public static async Task<int> BatchProcessAsync<TItem, TRequest>(
        this IEnumerable<TItem> items,
        Func<TItem, CancellationToken, Task<TRequest>> createRequest,
        Func<TRequest, CancellationToken, Task> operation,
        CancellationToken ct,
        ILogger? logger)
        where TRequest : AuthorizedRequest
    {
        var count = 0;

        foreach (var item in items)
        {
            try
            {
                // A failure here skips the operation and counts as a failed item.
                var request = await createRequest(item, ct);

                await operation(request, ct);

                count++;
            }
            catch (Exception e)
            {
                logger?.LogWarning(e, "Failed process item");
            }
        }

        return count;
    }
}
