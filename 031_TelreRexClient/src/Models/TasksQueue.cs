namespace TelreRex.Client.Models;

/// <summary>
/// Runs the queued asynchronous actions one after another, in the order they were queued; a failed
/// action does not stop the ones after it.
/// </summary>
public sealed class TasksQueue
{
    private readonly object _syncRoot = new();
    private Task _last = Task.CompletedTask;

    /// <summary>
    /// The task of this action, which ends when the action has run.
    /// </summary>
    public Task Enqueue(Func<Task> action)
    {
        lock (_syncRoot)
        {
            var next = _last.ContinueWith(_ => action(), CancellationToken.None,
                TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
            _last = next;
            return next;
        }
    }
}
