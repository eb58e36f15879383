/*
 * Acquires a semaphore and returns a token whose disposal releases it, for use in using blocks.
 */
using TelreRex.Integrations.PercoWeb.Utils;

namespace TelreRex.Integrations.PercoWeb.Extensions
{
    internal static class SemaphoreSlimEx
    {
        public static async Task<IDisposable> UseAutoOpenSemaphoreAsync(this SemaphoreSlim semaphoreSlim, CancellationToken cancellationToken)
        {
            // If cancelled, the wait throws and no token is returned, so nothing is released.
            await semaphoreSlim.WaitAsync(cancellationToken);
            return new DisposableToken<SemaphoreSlim>(semaphoreSlim, @lock => @lock.Release());
        }

        public static IDisposable UseAutoOpenSemaphore(this SemaphoreSlim semaphoreSlim)
        {
            semaphoreSlim.Wait();
            return new DisposableToken<SemaphoreSlim>(semaphoreSlim, @lock => @lock.Release());
        }
    }
}
