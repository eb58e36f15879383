namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// A task of the task list. Start runs it; it ends (Ended) with a result that sets its end
    /// state; StopAsync cancels it if it runs and takes it out of the list (Stopped).
    /// </summary>
    public abstract class BackgroundTask : NotifyObject, IDisposable
    {
        private BackgroundTaskState _state = BackgroundTaskState.Created;
        private BackgroundTaskResult? _result;
        private double _progress;

        protected BackgroundTask(BackgroundTaskConfig config)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));
        }

        protected BackgroundTaskConfig Config { get; }

        public string Title => Config.Name;

        public string Description => Config.Description;

        public object? DialogContext => Config.DialogContext;

        public BackgroundTaskState State
        {
            get => _state;
            protected set
            {
                if (SetProperty(ref _state, value))
                    OnPropertyChanged(nameof(IsEnded));
            }
        }

        public bool IsEnded => State is BackgroundTaskState.Canceled or BackgroundTaskState.Failed or BackgroundTaskState.SuccessEnded;

        public BackgroundTaskResult? Result
        {
            get => _result;
            protected set => SetProperty(ref _result, value);
        }

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public double Progress
        {
            get => _progress;
            protected set => SetProperty(ref _progress, value);
        }

        public event EventHandler? Ended;

        public event EventHandler? Stopped;

        public abstract void Start();

        public abstract Task StopAsync();

        protected void OnEnded() => Ended?.Invoke(this, EventArgs.Empty);

        protected void OnStopped() => Stopped?.Invoke(this, EventArgs.Empty);

        public virtual void Dispose()
        {
        }
    }
}
