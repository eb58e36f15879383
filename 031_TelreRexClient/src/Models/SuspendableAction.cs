/*
 * Runs an action at once unless suspended. Calls made while suspended collapse into one run when
 * the last Suspend token is disposed.
 */
using System;

namespace TelreRex.Client.Models
{
	public sealed class SuspendableAction
	{
		readonly Action _action;
		int _suspendCounter;
		bool _isInvocationDeferred;
		readonly object _syncRoot = new object();


		public SuspendableAction(Action action)
		{
			_action = action;
		}

		public void Invoke()
		{
			lock (_syncRoot)
			{
				if (_suspendCounter > 0)
				{
					_isInvocationDeferred = true;
				}
				else
				{
					_action();
				}
			}
		}

		public IDisposable Suspend()
		{
			lock (_syncRoot)
			{
				_suspendCounter += 1;
			}

			// Nested tokens each add to the count, so the deferred call waits for the outermost
			// one; the action runs under the lock.
			return new Common.DisposableToken<SuspendableAction>(this, null, delegate
			{
				lock (_syncRoot)
				{
					_suspendCounter -= 1;
					if (_suspendCounter == 0 && _isInvocationDeferred)
					{
						_isInvocationDeferred = false;
						_action();
					}
				}
			});
		}
	}
}
