namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Interface provides access to distributed lock inside storage service
/// </summary>
public interface IStorageDistributedLockProvider
{
    /// <summary>
    /// Null means the lock was not taken within the timeout. Disposing the handle releases it.
    /// </summary>
    ValueTask<IAsyncDisposable?> TryAcquireAsync(string lockName, TimeSpan timeout, CancellationToken cancellationToken = default);
}
