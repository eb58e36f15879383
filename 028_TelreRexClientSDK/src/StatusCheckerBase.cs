namespace TelreRex.Client.SDK;

/// <summary>
/// Asks a connected server for its status every few seconds. The status it started with is the
/// baseline: a status that differs from the last one calls onChanged, no status (the server is gone,
/// GetStatusAsync has recorded why) or a failed request calls onLost and ends the watch.
/// </summary>
public abstract class StatusCheckerBase<TStatus> : IDisposable where TStatus : class
{
    public static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

    private CancellationTokenSource? _lifetime;
    private TaskCompletionSource _checkNow = new(TaskCreationOptions.RunContinuationsAsynchronously);

    protected ConnectionErrors ConnectionErrors { get; }

    protected LicenseErrors LicenseErrors { get; }

    protected StatusCheckerBase(ConnectionErrors connectionErrors, LicenseErrors licenseErrors)
    {
        ConnectionErrors = connectionErrors ?? throw new ArgumentNullException(nameof(connectionErrors));
        LicenseErrors = licenseErrors ?? throw new ArgumentNullException(nameof(licenseErrors));
    }

    /// <summary>
    /// The server's status, or null when it can't be had.
    /// </summary>
    public abstract Task<TStatus> GetStatusAsync(CancellationToken cancellationToken);

    public void Start(TStatus status, Action onChanged, Action onLost)
    {
        var lifetime = new CancellationTokenSource();
        Interlocked.Exchange(ref _lifetime, lifetime)?.Cancel();
        _ = WatchAsync(status, onChanged, onLost, lifetime.Token);
    }

    /// <summary>
    /// The next check runs at once instead of after the interval.
    /// </summary>
    protected void CheckNow() => Interlocked.Exchange(ref _checkNow,
        new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)).TrySetResult();

    private async Task WatchAsync(TStatus last, Action onChanged, Action onLost, CancellationToken cancellationToken)
    {
        try
        {
            while (true)
            {
                await Task.WhenAny(Task.Delay(Interval, cancellationToken), _checkNow.Task).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                var status = await GetStatusAsync(cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                if (status is null)
                {
                    onLost();
                    return;
                }

                if (!Equals(status, last))
                {
                    last = status;
                    onChanged();
                }
            }
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
        }
        catch (Exception exception)
        {
            ConnectionErrors.AddUnknownError(exception);
            onLost();
        }
    }

    public virtual void Dispose()
    {
        Interlocked.Exchange(ref _lifetime, null)?.Cancel();
    }
}
