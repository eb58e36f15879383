namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// A background task whose work runs on the thread pool. A failing work ends the task as
    /// failed, a cancelled one as cancelled.
    /// </summary>
    public class PoolBackgroundTask : BackgroundTask
    {
        private readonly CancellationTokenSource _cancellation = new();
        private Task _work = Task.CompletedTask;
        private int _stopped;

        public PoolBackgroundTask(BackgroundTaskConfig config) : base(config)
        {
        }

        public override void Start()
        {
            if (State != BackgroundTaskState.Created)
                return;

            State = BackgroundTaskState.Working;
            var context = new BackgroundTaskContext(_cancellation.Token, new Progress<double>(value => Progress = value));
            _work = Task.Run(() => RunAsync(context));
        }

        /// <summary>
        /// Cancels the work if it runs, waits for it, and takes the task out of the list, once.
        /// </summary>
        public override async Task StopAsync()
        {
            if (Interlocked.Exchange(ref _stopped, 1) != 0)
                return;

            _cancellation.Cancel();
            try
            {
                await _work.ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            if (State == BackgroundTaskState.Created)
                State = BackgroundTaskState.Canceled;
            OnStopped();
        }

        public override void Dispose()
        {
            _cancellation.Dispose();
        }

        private async Task RunAsync(BackgroundTaskContext context)
        {
            BackgroundTaskResult result;
            try
            {
                result = await Config.Action(context).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                result = new CanceledBackgroundTaskResult(Title);
            }
            catch (Exception exception)
            {
                result = new FailureBackgroundTaskResult(exception.Message);
            }

            Result = result;
            Progress = 1;
            State = result?.State ?? BackgroundTaskState.SuccessEnded;
            OnEnded();
        }
    }
}
