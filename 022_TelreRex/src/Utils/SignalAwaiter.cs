namespace TelreRex.Utils;

/// <summary>
/// Waits for the next signal of a kind (such as the player's stop); AwaitNextSignal first asks for
/// it through the given action. Close ends every wait.
/// </summary>
internal sealed class SignalAwaiter
{
    private readonly Action _requestSignal;
    private readonly object _syncRoot = new();
    private TaskCompletionSource<bool> _waiter;
    private bool _closed;

    public SignalAwaiter(Action requestSignal)
    {
        _requestSignal = requestSignal ?? throw new ArgumentNullException(nameof(requestSignal));
    }

    public Task AwaitNextSignal()
    {
        var task = AwaitNextSignalWithoutSendingStop();
        if (!task.IsCompleted)
            _requestSignal();
        return task;
    }

    public Task AwaitNextSignalWithoutSendingStop()
    {
        lock (_syncRoot)
        {
            if (_closed)
                return Task.CompletedTask;
            _waiter ??= new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            return _waiter.Task;
        }
    }

    /// <summary>
    /// Completes the current wait; false when nobody was waiting.
    /// </summary>
    public bool SignalReceived()
    {
        TaskCompletionSource<bool> waiter;
        lock (_syncRoot)
        {
            waiter = _waiter;
            _waiter = null;
        }

        return waiter != null && waiter.TrySetResult(true);
    }

    public void Close()
    {
        lock (_syncRoot)
            _closed = true;
        SignalReceived();
    }
}
