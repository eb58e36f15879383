/*
 * Mirrors live figures of a server into notifying properties: name, version, serial number,
 * channel count, CPU load, record speed, start time and traffic totals. The constructor copies the
 * current values and subscribes to change events of the server's settings, archive storage and
 * channels, whose handlers recompute the matching property. A timer, started by StartReceiving,
 * asks the archive for recorder statistics. Dispose takes effect only once, unsubscribing and then
 * stopping and disposing the timer.
 */
using System;
using System.Threading;
using Catel.Data;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class VideoServerStatistic : NotifyObject, IDisposable
{
	/// <summary>
	/// Timer period between recorder statistics queries, in milliseconds.
	/// </summary>
	public const int UpdateStatisticPeriodMs = 5000;
	private System.Version _version;
	private string _serialNumber;
	private string _name;
	private int _ipChannelsCount;
	private int _cpuLoad;
	private int _recordSpeed;
	private DateTime _startTime;
	private int _incomeTraffic;
	private int _outcomeTraffic;
	private readonly TelreRexServerSettings _settings;
	private readonly TelreRex.TelreRexArchive _recorder;
	private readonly TelreRexChannels _channels;
	private readonly Timer _updateStatisticTimer;
	/// <summary>
	/// Set to 1 by the first Dispose; Interlocked.Exchange lets later calls see it and return.
	/// </summary>
	private int _disposed;

	public System.Version Version
	{
		get => _version;
		private set => SetProperty(ref _version, value);
	}

	public string SerialNumber
	{
		get => _serialNumber;
		private set => SetProperty(ref _serialNumber, value);
	}

	public string Name
	{
		get => _name;
		private set => SetProperty(ref _name, value);
	}

	public int IPChannelsCount
	{
		get => _ipChannelsCount;
		private set => SetProperty(ref _ipChannelsCount, value);
	}

	public int CPULoad
	{
		get => _cpuLoad;
		private set => SetProperty(ref _cpuLoad, value);
	}

	public int RecordSpeed
	{
		get => _recordSpeed;
		private set => SetProperty(ref _recordSpeed, value);
	}

	public DateTime StartTime
	{
		get => _startTime;
		private set => SetProperty(ref _startTime, value);
	}

	public int IncomeTraffic
	{
		get => _incomeTraffic;
		private set => SetProperty(ref _incomeTraffic, value);
	}

	public int OutcomeTraffic
	{
		get => _outcomeTraffic;
		private set => SetProperty(ref _outcomeTraffic, value);
	}

	public VideoServerStatistic(TelreRexServer server)
	{
		_settings = server.Settings;
		_recorder = server.Archive;
		_channels = server.Channels;
		Name = _settings.Caption ?? string.Empty;
		Version = _settings.Version;
		SerialNumber = _settings.Sticker;
		IPChannelsCount = _channels.VideoInputsCount;
		// Start time is the boot time shifted by the time offset; only a TimeOffset change
		// recomputes it.
		StartTime = _settings.BootTime + _settings.TimeOffset;
		CPULoad = _settings.CPULoad;
		RecordSpeed = _recorder.Storage.Speed;
		// Incoming traffic sums two interfaces and outgoing traffic sums two others; for example,
		// 300 and 200 in give an IncomeTraffic of 500.
		IncomeTraffic = _settings.Eth1InSpeed + _settings.Eth2InSpeed;
		OutcomeTraffic = _settings.Eth0OutSpeed + _settings.Eth3OutSpeed;

		_settings.PropertyChanged += SettingsOnPropertyChanged;
		_recorder.Storage.PropertyChanged += RecorderStorageOnPropertyChanged;
		_channels.PropertyChanged += ChannelsOnPropertyChanged;

		// Created without a due time, so it does not fire until StartReceiving is called.
		_updateStatisticTimer = new Timer(_ => ReceiveStatisticInstantly());
	}

	public void Dispose()
	{
		if (Interlocked.Exchange(ref _disposed, 1) != 0)
		{
			return;
		}
			
		_settings.PropertyChanged -= SettingsOnPropertyChanged;
		_recorder.Storage.PropertyChanged -= RecorderStorageOnPropertyChanged;
		_channels.PropertyChanged -= ChannelsOnPropertyChanged;
		// Stopping before disposal ends the periodic queries first.
		StopReceiving();
		_updateStatisticTimer.Dispose();
	}
		
	public void ReceiveStatisticInstantly()
	{
		try
		{
			// The results are not read here; the properties change only through the event
			// handlers.
			_recorder.QueryRecorderStatistics();
		}
		catch (Exception)
		{
			// will be updated later
		}
	}

	public void StartReceiving()
	{
		var period = TimeSpan.FromMilliseconds(UpdateStatisticPeriodMs);
		// A zero due time fires the first query at once, then one every 5000 ms.
		_updateStatisticTimer.Change(TimeSpan.Zero, period);
	}

	private void StopReceiving()
	{
		// An infinite due time and period stop further callbacks without disposing the timer.
		_updateStatisticTimer.Change(Timeout.Infinite, Timeout.Infinite);
	}

	private void ChannelsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
	{
		if (args.PropertyName == nameof(TelreRexChannels.VideoInputsCount))
		{
			IPChannelsCount = _channels.VideoInputsCount;
		}
	}

	private void RecorderStorageOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
	{
		// Speed is read back from storage rather than from the event arguments.
		if (args.PropertyName == nameof(TelreRex.TelreRexArchive.RecorderStorage.Speed))
		{
			RecordSpeed = _recorder.Storage.Speed;
		}
	}

	private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
	{
		switch (args.PropertyName)
		{
			case nameof(TelreRexServerSettings.Caption):
				// A null caption is shown as an empty string, as in the constructor.
				Name = _settings.Caption ?? string.Empty;
				break;
			case nameof(TelreRexServerSettings.Version):
				Version = _settings.Version;
				break;
			case nameof(TelreRexServerSettings.Sticker):
				SerialNumber = _settings.Sticker;
				break;
			case nameof(TelreRexServerSettings.CPULoad):
				CPULoad = _settings.CPULoad;
				break;
			case nameof(TelreRexServerSettings.TimeOffset):
				StartTime = _settings.BootTime + _settings.TimeOffset;
				break;
			case nameof(TelreRexServerSettings.Eth1InSpeed):
			case nameof(TelreRexServerSettings.Eth2InSpeed):
				IncomeTraffic = _settings.Eth1InSpeed + _settings.Eth2InSpeed;
				break;
			case nameof(TelreRexServerSettings.Eth0OutSpeed):
			case nameof(TelreRexServerSettings.Eth3OutSpeed):
				OutcomeTraffic = _settings.Eth0OutSpeed + _settings.Eth3OutSpeed;
				break;
		}
	}
}
