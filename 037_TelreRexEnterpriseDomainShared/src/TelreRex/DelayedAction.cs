namespace TelreRex;

/// <summary>
/// Runs the action once the delay has passed since the last Invoke, so a burst of calls gives one
/// run. The action runs in the synchronization context that made this object (a WPF view's
/// dispatcher, say), or on a thread-pool thread where there is none.
/// </summary>
public class DelayedAction : IDisposable
{
    private readonly Action _action;
    private readonly TimeSpan _delay;
    private readonly Timer _timer;
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;
    private readonly object _sync = new();
    private bool _isDisposed;

    public DelayedAction(Action action, TimeSpan delay)
    {
        _action = action ?? throw new ArgumentNullException(nameof(action));
        _delay = delay;
        _timer = new Timer(OnTimer);
    }

    /// <summary>
    /// Starts the delay anew; the action runs when it passes with no further call.
    /// </summary>
    public void Invoke()
    {
        lock (_sync)
        {
            if (!_isDisposed)
                _timer.Change(_delay, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// A pending run is dropped.
    /// </summary>
    public void Dispose()
    {
        lock (_sync)
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            _timer.Dispose();
        }
    }

    private void OnTimer(object? state)
    {
        if (_context is null)
            Run(null);
        else
            _context.Post(Run, null);
    }

    private void Run(object? state)
    {
        lock (_sync)
        {
            if (_isDisposed)
                return;
        }
        _action();
    }
}
