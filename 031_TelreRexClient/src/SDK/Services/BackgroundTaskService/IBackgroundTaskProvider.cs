/*
 * Extends the task service with a NewTask event, a counter, an observable task list and a call
 * that clears ended tasks.
 */
using System;
using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    public interface IBackgroundTaskProvider : IBackgroundTaskService, IDisposable
    {
        event EventHandler<BackgroundTask> NewTask;
        
        BgTaskCounter Counter { get; }

        ReadOnlyObservableCollection<BackgroundTask> Tasks { get; }

        void ClearAllEndedTask();
    }
}
