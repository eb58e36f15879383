using TelreRex.UICommon;

namespace ConfigGUI.Utils;

/// <summary>
/// Runs the asynchronous action with the last arguments once the delay has passed since the last
/// Invoke, so a burst of calls gives one run. A new run cancels the one before it, and Dispose or
/// the lifetime token cancels both the pending and the running one.
/// </summary>
public sealed class DelayedAsyncAction<T> : IDisposable
{
    private readonly Func<DelayedAsyncAction<T>, T, CancellationToken, Task> _action;
    private readonly TimeSpan _delay;
    private readonly CancellationTokenSource _lifetime;
    private readonly object _sync = new();
    private CancellationTokenSource? _current;

    public DelayedAsyncAction(Func<DelayedAsyncAction<T>, T, CancellationToken, Task> action, TimeSpan delay, CancellationToken lifetime)
    {
        _action = action ?? throw new ArgumentNullException(nameof(action));
        _delay = delay;
        _lifetime = CancellationTokenSource.CreateLinkedTokenSource(lifetime);
    }

    public void Invoke(T args)
    {
        CancellationTokenSource run;
        lock (_sync)
        {
            if (_lifetime.IsCancellationRequested)
                return;
            _current?.Cancel();
            _current = run = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token);
        }
        RunAsync(args, run.Token).Watch("Delayed action failed");
    }

    private async Task RunAsync(T args, CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(_delay, cancellationToken);
            await _action(this, args, cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
        }
    }

    public void Dispose()
    {
        lock (_sync)
        {
            if (_lifetime.IsCancellationRequested)
                return;
            _lifetime.Cancel();
        }
    }
}
