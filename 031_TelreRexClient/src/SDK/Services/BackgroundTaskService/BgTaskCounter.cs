using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    /// <summary>
    /// Counts the tasks of the list that have not ended (TaskCount), following the list and the
    /// tasks' states.
    /// </summary>
    public sealed class BgTaskCounter : NotifyObject, IDisposable
    {
        private readonly ObservableCollection<BackgroundTask> _tasks;
        private readonly List<BackgroundTask> _watched = [];
        private int _taskCount;

        public BgTaskCounter(ObservableCollection<BackgroundTask> tasks)
        {
            _tasks = tasks ?? throw new ArgumentNullException(nameof(tasks));
            _tasks.CollectionChanged += Tasks_CollectionChanged;
            Refresh();
        }

        public int TaskCount
        {
            get => _taskCount;
            private set => SetProperty(ref _taskCount, value);
        }

        /// <summary>
        /// How many tasks of this kind are working.
        /// </summary>
        public int GetWorkingTaskCount<T>() where T : BackgroundTask
            => _tasks.OfType<T>().Count(task => task.State == BackgroundTaskState.Working);

        public void Dispose()
        {
            _tasks.CollectionChanged -= Tasks_CollectionChanged;
            foreach (var task in _watched)
                task.PropertyChanged -= Task_PropertyChanged;
            _watched.Clear();
        }

        private void Tasks_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Refresh();

        private void Task_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BackgroundTask.State))
                TaskCount = _tasks.Count(task => !task.IsEnded);
        }

        private void Refresh()
        {
            foreach (var task in _watched)
                task.PropertyChanged -= Task_PropertyChanged;
            _watched.Clear();
            _watched.AddRange(_tasks);
            foreach (var task in _watched)
                task.PropertyChanged += Task_PropertyChanged;
            TaskCount = _tasks.Count(task => !task.IsEnded);
        }
    }
}
