/*
 * Acquires a SemaphoreSlim, synchronously or asynchronously with cancellation, and returns a
 * DisposableToken given a callback that releases it, for use with using.
 */
using TelreRex.Integration.PercoWeb.Utils;

namespace TelreRex.Integration.PercoWeb.Extensions;

internal static class SemaphoreSlimEx
{
    public static async Task<IDisposable> UseAutoOpenSemaphoreAsync(this SemaphoreSlim semaphoreSlim, CancellationToken cancellationToken)
    {
        // Cancellation while waiting throws before any token exists, so nothing is released.
        await semaphoreSlim.WaitAsync(cancellationToken);
        return new DisposableToken<SemaphoreSlim>(semaphoreSlim, @lock => @lock.Release());
    }

    public static IDisposable UseAutoOpenSemaphore(this SemaphoreSlim semaphoreSlim)
    {
        semaphoreSlim.Wait();
        return new DisposableToken<SemaphoreSlim>(semaphoreSlim, @lock => @lock.Release());
    }
}
