/*
 * Samples WPF dispatcher activity once per second for tracing. Hooks on the dispatcher of the
 * thread that constructed the watcher count posted, finished and aborted operations, priority
 * changes and idle moments. A thread-pool timer reads these counters, resets all of them except
 * the queue length, and writes them to Trace when WriteTrace is set.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace TelreRex.Client.Models
{
	public class DispatcherWatcher
	{
		public bool WriteTrace { get; set; }

		private int _queue;
		private int _operations;
		private int _inactive;
		private int _priorityChange;

		private readonly Dispatcher _dispatcher;
		private readonly Timer _timer;

		public DispatcherWatcher()
		{
			_dispatcher = Dispatcher.CurrentDispatcher;
			// Created with no due time, so it stays idle until Start sets a one-second period.
			_timer = new Timer(OnTimer);
		}

		public void Start()
		{
			_dispatcher.Hooks.DispatcherInactive    += Hooks_DispatcherInactive;
			_dispatcher.Hooks.OperationPosted       += Hooks_OperationPosted;
			_dispatcher.Hooks.OperationCompleted    += Hooks_OperationCompleted;
			_dispatcher.Hooks.OperationAborted      += Hooks_OperationAborted;
			_dispatcher.Hooks.OperationPriorityChanged += Hooks_OperationPriorityChanged;
			_dispatcher.Hooks.OperationStarted         += Hooks_OperationStarted;

			_timer.Change(1000, 1000);
		}

		private void OnTimer(object state)
		{
			// Queue length is a running level, so it is read without being reset, while the other
			// counters are per second and swapped to zero. Interlocked is needed because the hooks
			// run on the dispatcher thread and this callback runs on a pool thread.
			int queue     = _queue;
			int operation = Interlocked.Exchange(ref _operations,    0);
			int inactive  = Interlocked.Exchange(ref _inactive,      0);
			int priority  = Interlocked.Exchange(ref _priorityChange, 0);

			if (WriteTrace)
				Trace.WriteLine($"qlen: {queue}; op/sec:{operation}; inactive={inactive}; priority={priority}");
		}

		private void Hooks_OperationStarted(object sender, DispatcherHookEventArgs e)
		{
		}

		private void Hooks_OperationPriorityChanged(object sender, DispatcherHookEventArgs e) => Interlocked.Increment(ref _priorityChange);

		private void Hooks_OperationAborted(object sender, DispatcherHookEventArgs e)
		{
			Interlocked.Increment(ref _operations);
			Interlocked.Decrement(ref _queue);
		}

		private void Hooks_OperationCompleted(object sender, DispatcherHookEventArgs e)
		{
			Interlocked.Increment(ref _operations);
			Interlocked.Decrement(ref _queue);
		}

		private void Hooks_OperationPosted(object sender, DispatcherHookEventArgs e)
		{
			Interlocked.Increment(ref _operations);
			// Completions of operations posted before Start can push the count to zero or below.
			// In that case a post leaves it at 1: from -1 the first increment gives 0 and the
			// second gives 1.
			if (Interlocked.Increment(ref _queue) <= 0)
				Interlocked.Increment(ref _queue);
		}

		private void Hooks_DispatcherInactive (object sender, System.EventArgs e) => Interlocked.Increment(ref _inactive);
	}
}
