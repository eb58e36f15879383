namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// A video export; the background tasks run one export at a time.
    /// </summary>
    public class ExportVideoBackgroundTaskConfig(ExportVideoDescription description,
        Func<BackgroundTaskContext, Task<BackgroundTaskResult>> action, bool silenceNotification)
        : BackgroundTaskConfig(description.Title, description.ToString(), action)
    {
        public ExportVideoDescription ExportDescription { get; } = description;

        /// <summary>
        /// No notification is shown when the export ends.
        /// </summary>
        public bool SilenceNotification { get; } = silenceNotification;
    }
}
