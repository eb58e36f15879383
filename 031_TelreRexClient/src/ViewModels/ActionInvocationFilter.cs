using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Lets an action run at most once per interval: the first Invoke schedules it after the
    /// interval on the given scheduler, and the calls that come before it runs join that run. A
    /// call made while it runs schedules the next one, so the last call is always followed by a run.
    /// </summary>
    public sealed class ActionInvocationFilter
    {
        private readonly Action _action;
        private readonly TimeSpan _interval;
        private readonly TaskScheduler _scheduler;
        private int _isScheduled;

        public ActionInvocationFilter(Action action, TimeSpan interval, TaskScheduler scheduler)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
            _interval = interval;
            _scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        }

        public void Invoke()
        {
            if (Interlocked.Exchange(ref _isScheduled, 1) == 1)
                return;

            Task.Delay(_interval).ContinueWith(_ =>
            {
                Volatile.Write(ref _isScheduled, 0);
                _action();
            }, CancellationToken.None, TaskContinuationOptions.None, _scheduler);
        }
    }
}
