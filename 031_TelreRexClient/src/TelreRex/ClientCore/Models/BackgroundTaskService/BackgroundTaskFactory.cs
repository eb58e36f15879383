/*
 * Chooses the task class from the runtime type of the config: an ExportVideoBackgroundTaskConfig
 * gets an ExportVideoPoolBackgroundTask, and any other config gets a generic PoolBackgroundTask.
 */
using TelreRex.Client.SDK.Services.BackgroundTaskService;

namespace TelreRex.ClientCore.Models.BackgroundTaskService
{
    public static class BackgroundTaskFactory
    {
        public static BackgroundTask GetTask(BackgroundTaskConfig taskConfig)
        {
            return taskConfig switch
            {
                ExportVideoBackgroundTaskConfig config => new ExportVideoPoolBackgroundTask(config),
                _ => new PoolBackgroundTask(taskConfig)
            };
        }
    }
}
