namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// How a background task ended: a message and, for the task list, a view model that shows the
    /// result (open the file, the errors).
    /// </summary>
    public abstract class BackgroundTaskResult
    {
        protected BackgroundTaskResult(BackgroundTaskState state, string message, object? template)
        {
            State = state;
            Message = message ?? string.Empty;
            Template = template;
        }

        /// <summary>
        /// The end state the task takes with this result.
        /// </summary>
        public BackgroundTaskState State { get; }

        public string Message { get; }

        public object? Template { get; }

        /// <summary>
        /// The result view model of type T, made with the parameter its constructor takes.
        /// </summary>
        public static T ConstructTemplate<T>(object? parameter) where T : class
            => (T)Activator.CreateInstance(typeof(T), parameter)!;
    }

    public sealed class SuccessBackgroundTaskResult(string message, object? template = null)
        : BackgroundTaskResult(BackgroundTaskState.SuccessEnded, message, template);

    public sealed class FailureBackgroundTaskResult(string message, object? template = null)
        : BackgroundTaskResult(BackgroundTaskState.Failed, message, template);

    public sealed class CanceledBackgroundTaskResult(string message, object? template = null)
        : BackgroundTaskResult(BackgroundTaskState.Canceled, message, template);
}
