/*
 * Keeps the list of background tasks shown to the user and runs them. Add builds a task from its
 * config through BackgroundTaskFactory, ties it to the active view model and starts it at once.
 * The exception is a video export when one export is already working: it stays in Created state
 * and is started when an earlier export ends. Stopped tasks are disposed and removed, while ended
 * ones stay until ClearAllEndedTask. The session hooks cancel a logout with a report while tasks
 * are unfinished, and stop the tasks once logout happens. Every list change happens under _locker,
 * which the view bindings share.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.ClientCore.Models.BackgroundTaskService;

namespace TelreRex.Client.Models.BackgroundTaskService
{
    public sealed class BackgroundTaskService : NotifyObject, IBackgroundTaskProvider, IBackgroundTaskService, IDisposable
    {
        private IWindowManager WindowManager { get; }

        /// <summary>
        /// Cap on exports working at once; extra exports wait in Created state.
        /// </summary>
        private const int MaxWorkingVideoTasks = 1;

        private readonly object _locker = new object();
        /// <summary>
        /// Mutable source list; Tasks is its read-only view and Counter is built over it.
        /// </summary>
        private readonly ObservableCollection<BackgroundTask> _tasks = new ObservableCollection<BackgroundTask>();
        private readonly IUserSession _userSession;

        public event EventHandler<BackgroundTask> NewTask;

        public ReadOnlyObservableCollection<BackgroundTask> Tasks { get; }

        public BgTaskCounter Counter { get; }

        public BackgroundTaskService(IUserSession userSession, IWindowManager windowManager)
        {
            WindowManager = windowManager;
            _userSession = userSession;
            Counter = new BgTaskCounter(_tasks);

            Tasks = new ReadOnlyObservableCollection<BackgroundTask>(_tasks);
            // A task stopped on a pool thread leaves the list there; the views' bindings take the lock.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(Tasks, _locker);

            _userSession.BeforeLogout += UserSession_BeforeLogout;
            _userSession.AfterLogout += UserSession_AfterLogout;
        }

        public void Add(BackgroundTaskConfig taskConfig)
        {
            // The active view model is fetched before the lock is taken.
            var activeViewModel = WindowManager.GetActiveViewModel();

            lock (_locker)
            {
                taskConfig.DialogContext = activeViewModel;
                var task = BackgroundTaskFactory.GetTask(taskConfig);

                task.Stopped += Task_Stopped;

                _tasks.Add(task);
                RunTask(task);

                // Raised while the lock is still held, so handlers run under it.
                NewTask?.Invoke(this, task);
            }
        }

        private void RunTask(BackgroundTask task)
        {
            if (task is ExportVideoPoolBackgroundTask exportVideoPoolBackgroundTask)
            {
                // A queued export returns without starting and without an Ended handler; it stays
                // Created until ExportVideoTask_Ended picks it up.
                if (Counter.GetWorkingTaskCount<ExportVideoPoolBackgroundTask>() >=
                    MaxWorkingVideoTasks)
                {
                    return;
                }

                // Ended is hooked only on exports that actually start, so only started exports
                // move the queue on.
                exportVideoPoolBackgroundTask.Ended += ExportVideoTask_Ended;
                exportVideoPoolBackgroundTask.Start();
            }
            else
            {
                task.Start();
            }
        }

        private void ExportVideoTask_Ended(object sender, EventArgs e)
        {
            var task = (BackgroundTask)sender;
            lock (_locker)
            {
                task.Ended -= ExportVideoTask_Ended;
                // Picks the first Created export in list order, which is the oldest one still
                // waiting.
                var firstCreateState = _tasks.OfType<ExportVideoPoolBackgroundTask>()
                    .FirstOrDefault(t => t.State == BackgroundTaskState.Created);
                if (firstCreateState != null)
                {
                    // RunTask checks the cap again before starting it.
                    RunTask(firstCreateState);
                }
            }
        }

        private void Task_Stopped(object sender, EventArgs eventArgs)
        {
            var task = (BackgroundTask)sender;
            lock (_locker)
            {
                task.Stopped -= Task_Stopped;
                task.Dispose();

                // Removal must succeed; a task no longer in the list, such as one already cleared
                // as ended, makes this throw after the task has been disposed.
                if (!_tasks.Remove(task))
                {
                    throw new InvalidOperationException("Task already removed!");
                }
            }
        }

        public void ClearAllEndedTask()
        {
            lock (_locker)
            {
                // A snapshot via ToArray, because removing from the collection while enumerating
                // it would throw.
                foreach (var task in _tasks.Where(t => t.IsEnded).ToArray())
                {
                    _tasks.Remove(task);
                }
            }
        }

        public void Dispose()
        {
            _userSession.BeforeLogout -= UserSession_BeforeLogout;
            _userSession.AfterLogout -= UserSession_AfterLogout;
            lock (_locker)
            {
                // Walks from the end so each removal leaves the lower indexes unchanged.
                for (var i = _tasks.Count - 1; i >= 0; i--)
                {
                    var task = _tasks[i];
                    _tasks.Remove(task);
                }
            }

            Counter.Dispose();
        }

        private void UserSession_AfterLogout()
        {
            lock (_locker)
            {
                // StopAsync is not awaited; each task finishes stopping later and then leaves the
                // list through Task_Stopped.
                foreach(var task in _tasks.Where(t => !t.IsEnded).ToArray())
                {
                    task.StopAsync();
                }

            }
        }

        private void UserSession_BeforeLogout(RequestEndSessionArgs args)
        {
            var backgroundTaskServiceReporter = new BackgroundTaskServiceReporter();

            lock(_locker)
            {
                // Only title and description are gathered under the lock; the report text is built
                // after the lock is released.
                foreach (var task in _tasks.Where(t => !t.IsEnded))
                {
                    backgroundTaskServiceReporter.AddTask(task.Title, task.Description);
                }
            }

            var report = backgroundTaskServiceReporter.GetReport();

            if (!string.IsNullOrEmpty(report))
            {
                // A non-empty report cancels the logout with this text; with no unfinished tasks
                // GetReport returns an empty string and the logout proceeds.
                args.Cancel(report);
            }
        }
    }

    /// <summary>
    /// Builds the logout question: the localized prompt, a line break, then one line per task. For
    /// example, entries "A x" and "B y" give the prompt, a break, "A x, " and a break, then "B y"
    /// and a break.
    /// </summary>
    internal class BackgroundTaskServiceReporter
    {
        private readonly System.Collections.Generic.List<string> _tasksDescriptions = new System.Collections.Generic.List<string>();

        public void AddTask(string title, string description)
        {
            _tasksDescriptions.Add(title + " " + description);
        }

        public string GetReport()
        {
            var builder = new StringBuilder(Client.Localization.Global.Language.CancelBackgroundTasksQuestion);

            // No entries means no report at all, not just the prompt.
            if (_tasksDescriptions.Count == 0)
            {
                return string.Empty;
            }

            builder.AppendLine();

            if (_tasksDescriptions.Count == 1)
            {
                builder.Append(_tasksDescriptions[0]);
                return builder.ToString();
            }

            // Aggregate is used only for its appends: every entry except the last gets ", " and a
            // line break.
            _tasksDescriptions.Take(_tasksDescriptions.Count - 1).Aggregate(
                builder,
                (stringBuilder, taskDesc) => builder
                    .Append(taskDesc)
                    .AppendLine(", "));

            builder.AppendLine(_tasksDescriptions.Last());

            return builder.ToString();
        }
    }
}
