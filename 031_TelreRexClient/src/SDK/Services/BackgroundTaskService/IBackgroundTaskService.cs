/*
 * Accepts background work as a BackgroundTaskConfig and is disposable.
 */
using System;

namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    public interface IBackgroundTaskService : IDisposable
    {
        void Add(BackgroundTaskConfig taskConfig);
    }
}
