/*
 * Publishes the local time through TimeNow, refreshed every second by a DispatcherTimer running on
 * the constructing thread's dispatcher.
 */
using System;
using System.Windows.Threading;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class CurrentTimeService : NotifyObject, ICurrentTimeService, IDisposable
{
	private DateTime _timeNow;
	private readonly DispatcherTimer _timer;

	public DateTime TimeNow
	{
		get => _timeNow;
		private set => SetProperty(ref _timeNow, value);
	}
	public CurrentTimeService()
	{
		// ApplicationIdle priority lets ticks wait behind other work, and TimeNow keeps its
		// default value until the first tick.
		_timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle, Dispatcher.CurrentDispatcher) { Interval = TimeSpan.FromSeconds(1) };
		_timer.Tick += OnTimer;
		_timer.Start();
	}

	private void OnTimer(object sender, EventArgs e)
	{
		TimeNow = DateTime.Now;
	}

	public void Dispose()
	{
		_timer.Tick -= OnTimer;
		_timer.Stop();
	}
}
