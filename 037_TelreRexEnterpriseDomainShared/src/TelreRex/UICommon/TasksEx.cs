namespace TelreRex.UICommon;

public static class TasksEx
{
    /// <summary>
    /// The same results as the tasks, handed out in the order the tasks finish: the first task
    /// awaited is the first to complete, whatever its place in the sequence.
    /// </summary>
    public static IEnumerable<Task<T>> InCompletionOrder<T>(this IEnumerable<Task<T>> tasks)
    {
        var inputs = tasks.ToList();
        var outputs = inputs.Select(_ => new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously)).ToList();
        var next = -1;
        foreach (var task in inputs)
        {
            task.ContinueWith(completed =>
            {
                var output = outputs[Interlocked.Increment(ref next)];
                if (completed.IsFaulted)
                    output.TrySetException(completed.Exception!.InnerExceptions);
                else if (completed.IsCanceled)
                    output.TrySetCanceled();
                else
                    output.TrySetResult(completed.Result);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        return outputs.Select(output => output.Task);
    }

    /// <summary>
    /// Completes when the first of the tasks does (at once when there are none); its outcome is not
    /// looked at.
    /// </summary>
    public static Task WhenAnyCompletedAsync(this IEnumerable<Task> tasks)
    {
        var list = tasks.ToList();
        return list.Count == 0 ? Task.CompletedTask : Task.WhenAny(list);
    }
}
