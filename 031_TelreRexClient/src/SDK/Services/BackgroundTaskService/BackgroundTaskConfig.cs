namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// A background task to run: its name and description for the task list, and its work.
    /// </summary>
    public class BackgroundTaskConfig
    {
        public BackgroundTaskConfig(string name, string description, Func<BackgroundTaskContext, Task<BackgroundTaskResult>> action)
        {
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
            Action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public string Name { get; }

        public string Description { get; }

        public Func<BackgroundTaskContext, Task<BackgroundTaskResult>> Action { get; }

        /// <summary>
        /// The view model of the window the task was started from; its dialogs show there.
        /// </summary>
        public object? DialogContext { get; set; }
    }
}
