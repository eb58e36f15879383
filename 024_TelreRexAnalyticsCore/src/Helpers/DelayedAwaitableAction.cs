namespace TelreRex.Analytics.Core.Helpers;

/// <summary>
/// Runs an asynchronous action once the delay has passed since the last Invoke, so a burst of
/// calls gives one run; the action's failures are its own to handle.
/// </summary>
public sealed class DelayedAwaitableAction : IDisposable
{
    private readonly Func<Task> _action;
    private readonly TimeSpan _delay;
    private readonly Timer _timer;

    public DelayedAwaitableAction(Func<Task> action, TimeSpan delay)
    {
        _action = action ?? throw new ArgumentNullException(nameof(action));
        _delay = delay;
        _timer = new Timer(_ => _ = _action());
    }

    public void Invoke() => _timer.Change(_delay, Timeout.InfiniteTimeSpan);

    /// <summary>
    /// A pending run is dropped.
    /// </summary>
    public void Dispose() => _timer.Dispose();
}
