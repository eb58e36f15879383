using System;
using System.ComponentModel;
using System.Threading;

namespace TelreRex.Settings
{
	/// <summary>
	/// Base of the watchers that pass on the changes of server settings; while an IgnoreChanges
	/// token is alive nothing is passed on.
	/// </summary>
	public abstract class PropertyWatcherBase : IPropertyWatcher
	{
		private int _ignoreCounter;

		public event PropertyChangedEventHandler PropertyChanged;

		public IDisposable IgnoreChanges()
		{
			Interlocked.Increment(ref _ignoreCounter);
			return new IgnoreToken(this);
		}

		/// <summary>
		/// Passes on the change with its original sender.
		/// </summary>
		protected void InvokePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (Volatile.Read(ref _ignoreCounter) == 0)
				PropertyChanged?.Invoke(sender, args);
		}

		public virtual void Dispose()
		{
			PropertyChanged = null;
		}

		private sealed class IgnoreToken : IDisposable
		{
			private PropertyWatcherBase _owner;

			public IgnoreToken(PropertyWatcherBase owner) => _owner = owner;

			public void Dispose() => Interlocked.Exchange(ref _owner, null)?.EndIgnore();
		}

		private void EndIgnore() => Interlocked.Decrement(ref _ignoreCounter);
	}
}
