namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// What the work of a background task gets: the token that stopping the task cancels, and where
    /// to report its progress (0 to 1).
    /// </summary>
    public sealed class BackgroundTaskContext
    {
        public BackgroundTaskContext(CancellationToken token, IProgress<double> taskProgress)
        {
            Token = token;
            TaskProgress = taskProgress ?? throw new ArgumentNullException(nameof(taskProgress));
        }

        public CancellationToken Token { get; }

        public IProgress<double> TaskProgress { get; }
    }
}
