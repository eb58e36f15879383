namespace TelreRex.Utils;

/// <summary>
/// Runs the queued asynchronous actions one after another, in the order they were queued.
/// </summary>
internal sealed class TaskQueue
{
    private readonly object _syncRoot = new();
    private Task _last = Task.CompletedTask;

    public Task Enqueue(Func<Task> action, CancellationToken cancellationToken)
    {
        lock (_syncRoot)
        {
            var next = _last.ContinueWith(_ =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return action();
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
            _last = next;
            return next;
        }
    }
}
