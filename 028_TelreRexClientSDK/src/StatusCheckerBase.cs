namespace TelreRex.Client.SDK;

/// <summary>
/// Asks a server for its status every few seconds once started: a status that differs from the
/// last one calls the change handler, a failed request (no status, or an exception, which goes into
/// the connection errors) calls the failure handler and ends the checks.
/// </summary>
public abstract class StatusCheckerBase<TStatus> : IDisposable where TStatus : class
{
    private CancellationTokenSource? _checks;
    private TaskCompletionSource _checkNow = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// How long it waits before each check.
    /// </summary>
    protected virtual TimeSpan Period => TimeSpan.FromSeconds(5);

    protected ConnectionErrors ConnectionErrors { get; }

    protected LicenseErrors LicenseErrors { get; }

    /// <summary>
    /// The last status received.
    /// </summary>
    public TStatus? Status { get; private set; }

    protected StatusCheckerBase(ConnectionErrors connectionErrors, LicenseErrors licenseErrors)
    {
        ConnectionErrors = connectionErrors ?? throw new ArgumentNullException(nameof(connectionErrors));
        LicenseErrors = licenseErrors ?? throw new ArgumentNullException(nameof(licenseErrors));
    }

    /// <summary>
    /// Null when the server did not answer; the reason is in the errors.
    /// </summary>
    public abstract Task<TStatus?> GetStatusAsync(CancellationToken cancellationToken);

    public void Start(TStatus status, Action onChanged, Action onFailed)
    {
        Status = status;
        _checks?.Cancel();
        _checks = new CancellationTokenSource();
        _ = CheckAsync(onChanged, onFailed, _checks.Token);
    }

    private async Task CheckAsync(Action onChanged, Action onFailed, CancellationToken cancellationToken)
    {
        try
        {
            while (true)
            {
                await Task.WhenAny(Task.Delay(Period, cancellationToken), _checkNow.Task).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                var status = await GetStatusAsync(cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                if (status is null)
                {
                    onFailed();
                    return;
                }

                if (!Equals(status, Status))
                {
                    Status = status;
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
            onFailed();
        }
    }

    /// <summary>
    /// The next check runs at once instead of after the period.
    /// </summary>
    protected void CheckNow() => Interlocked.Exchange(ref _checkNow,
        new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)).TrySetResult();

    public virtual void Dispose()
    {
        _checks?.Cancel();
    }
}
