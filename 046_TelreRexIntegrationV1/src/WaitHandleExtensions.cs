namespace TelreRex.IntegrationV1;

internal static class WaitHandleExtensions
{
	/// <summary>
	/// Completes when the handle is set or the timeout has passed; cancelled with the token.
	/// </summary>
	public static Task AsTask(this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken)
	{
		var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
		var wait = ThreadPool.RegisterWaitForSingleObject(handle, (_, _) => completion.TrySetResult(), null, timeout, true);
		var cancellation = cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken));
		completion.Task.ContinueWith(_ =>
		{
			wait.Unregister(null);
			cancellation.Dispose();
		}, TaskScheduler.Default);
		return completion.Task;
	}
}
