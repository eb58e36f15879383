namespace TelreRex.Utils;

internal static class TaskExtensions
{
    /// <summary>
    /// Cancels the task source when the token is cancelled, until the registration is disposed.
    /// </summary>
    public static CancellationTokenRegistration TrySetCanceled<T>(this CancellationToken cancellationToken, TaskCompletionSource<T> completionSource)
        => cancellationToken.Register(() => completionSource.TrySetCanceled(cancellationToken));

    /// <summary>
    /// The value under the key, added first when missing.
    /// </summary>
    public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        if (!dictionary.TryGetValue(key, out var existing))
            dictionary[key] = existing = value;
        return existing;
    }
}

/// <summary>
/// Awaits a task that takes no token of its own, ending the wait with OperationCanceledException
/// when the token is cancelled first.
/// </summary>
internal static class MyTaskEx
{
    public static async Task HandleCancellationAsync(Task task, CancellationToken cancellationToken)
    {
        var cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        using (cancellationToken.TrySetCanceled(cancelled))
        {
            if (await Task.WhenAny(task, cancelled.Task).ConfigureAwait(false) != task)
                cancellationToken.ThrowIfCancellationRequested();
        }

        await task.ConfigureAwait(false);
    }
}
