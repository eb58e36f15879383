namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// A video export task; the background task service runs one at a time.
    /// </summary>
    public class ExportVideoPoolBackgroundTask(ExportVideoBackgroundTaskConfig config) : PoolBackgroundTask(config)
    {
        public ExportVideoDescription ExportDescription { get; } = config.ExportDescription;

        public bool SilenceNotification { get; } = config.SilenceNotification;
    }
}
