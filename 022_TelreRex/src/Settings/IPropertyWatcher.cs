/*
 * Change notifier whose IgnoreChanges hands back an IDisposable for the caller to dispose.
 */
using System;
using System.ComponentModel;

namespace TelreRex.Settings
{
	public interface IPropertyWatcher : INotifyPropertyChanged, IDisposable
	{
		IDisposable IgnoreChanges();
	}
}
