using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Integration;

namespace TelreRex.ClientCore.Integration.NewOrion
{
	using Client.Models.Analytics;
	using Markers = Client.SDK.Markers;
	using Language = Client.Localization.Global.Language;

	public sealed class NewOrionIntegration : NotifyObject, IExternalSystemIntegration
	{
		private NewOrionStatus _status;
		private readonly ManualResetEventSlim _statusChangedEvent = new ManualResetEventSlim();

		public NewOrionStatus Status
		{
			get => _status;
			private set
			{
				SetProperty(ref _status, value);
				_statusChangedEvent.Set();
			}
		}

		private readonly CancellationTokenSource _lifeTime;
		private readonly IOrionEventsDispatcher _orionEventsDispatcher;
		private readonly ISettingsStorage _settingsStorage;
		private readonly IAppEventsLog _log;
		private readonly IChannelsProvider _channelsProvider;
		private readonly object _syncRoot = new object();

		private string _remoteHost;
		private int _remotePort;
		private string _login;
		private string _password;

		private const string NameForLog = "Новый орион";

		private const int MonitorIdForShow = -1;
		private CancellationTokenSource _connectionLifetime;
		private const int ReconnectInterval = 10 * 1000; //10сек

		public NewOrionIntegration(
			IOrionEventsDispatcher orionEventsDispatcher,
			IUserSettingsStorage settingsStorage,
			IAppEventsLog log,
			IChannelsProvider channelsProvider)
		{

			_orionEventsDispatcher = orionEventsDispatcher ?? throw new ArgumentNullException(nameof(orionEventsDispatcher));
			_settingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
			_log = log ?? throw new ArgumentNullException(nameof(log));
			_channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));

			_lifeTime = new CancellationTokenSource();
			((INotifyCollectionChanged)_channelsProvider.EnabledChannels).CollectionChanged += OnEnabledChannelsChanged;
		}

		public Task InitAsync(CancellationToken cancellationToken)
		{
			var settings = NewOrionSettings.Read(_settingsStorage);

			if (settings.IsEnabled)
			{
				Enable(settings.RemoteHost, settings.RemotePort, settings.Login, settings.Password);
			}

			return Task.CompletedTask;
		}

		public void Dispose()
		{
			if (_lifeTime.IsCancellationRequested)
			{
				return;
			}

			_lifeTime.Cancel();

			((INotifyCollectionChanged)_channelsProvider.EnabledChannels).CollectionChanged -= OnEnabledChannelsChanged;

			lock (_syncRoot)
			{
				Status = NewOrionStatus.Disabled;
			}

			_lifeTime.Dispose();
			_statusChangedEvent.Dispose();
		}

		public void Enable(string remoteHost, int remotePort, string login, string password)
		{
			_log.Trace(Markers.System, string.Format(Language.PendingForOrionToBeStarted, NameForLog));

			while (true)
			{
				if (_lifeTime.IsCancellationRequested)
				{
					return;
				}

				lock (_syncRoot)
				{
					if (Status is NewOrionStatus.Error or NewOrionStatus.Initialized)
					{
						return;
					}

					if (Status == NewOrionStatus.Disabled)
					{
						Status = NewOrionStatus.InProcess;
						break;
					}
				}

				WaitForStatusChanged();
			}

			_remoteHost = remoteHost;
			_remotePort = remotePort;
			_login = login;
			_password = password;

			_log.Trace(Markers.System, string.Format(Language.ExternalSystemInitializationBegin, NameForLog));

			Task.Factory.StartNew(
				       () => ReceiveEventsAsync(remoteHost, remotePort, login, password),
				       TaskCreationOptions.LongRunning);
		}

		public void Disable()
		{
			while (true)
			{
				if (_lifeTime.IsCancellationRequested)
				{
					return;
				}

				lock (_syncRoot)
				{
					if (Status == NewOrionStatus.Disabled)
					{
						return;
					}

					if (Status is NewOrionStatus.Error or NewOrionStatus.Initialized)
					{
						_log.Trace(Markers.System, string.Format(Language.ExternalSystemDestroyBegin, NameForLog));
						_connectionLifetime?.Cancel();
						Status = NewOrionStatus.Disabled;
						break;
					}
				}

				WaitForStatusChanged();
			}
		}

		private void Reconnect()
		{
			while (true)
			{
				if (_lifeTime.IsCancellationRequested)
				{
					return;
				}

				lock (_syncRoot)
				{
					if (Status is NewOrionStatus.Disabled or NewOrionStatus.InProcess)
					{
						return;
					}

					if (Status == NewOrionStatus.Initialized)
					{
						_log.Trace(Markers.System, string.Format(Language.ExternalSystemDestroyBegin, NameForLog));
						try
						{
							_connectionLifetime?.Cancel();
						}
						catch (ObjectDisposedException)
						{ }

						Status = NewOrionStatus.InProcess;
						break;
					}
				}

				WaitForStatusChanged();
			}

			_log.Trace(Markers.System, string.Format(Language.ExternalSystemInitializationBegin, NameForLog));

			Task.Factory.StartNew(
				       () => ReceiveEventsAsync(_remoteHost, _remotePort, _login, _password),
				       TaskCreationOptions.LongRunning);
		}

		private void OnEnabledChannelsChanged(object sender, NotifyCollectionChangedEventArgs args) => Reconnect();


		private void WaitForStatusChanged()
		{
			try
			{
				if (_statusChangedEvent.Wait(100, _lifeTime.Token))
				{
					_statusChangedEvent.Reset();
				}
			}
			catch (OperationCanceledException)
			{ }
		}

		private async Task ReceiveEventsAsync(string host, int port, string login, string password)
		{
			CancellationTokenSource ownConnectionLifetime = null;
			try
			{
				NewOrionEventInteraction newOrionEventInteraction = await NewOrionEventInteraction.ConnectAsync(host, port, login, password, _log, _lifeTime.Token);

				_log.Trace(Markers.System, string.Format(Language.ExternalSystemInitializationSuccess, NameForLog));

				using var cts = new CancellationTokenSource();

				lock (_syncRoot)
				{
					_connectionLifetime = cts;
					ownConnectionLifetime = cts;
					Status = NewOrionStatus.Initialized;
				}

				using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifeTime.Token, cts.Token);

				await newOrionEventInteraction.RunAsync(_channelsProvider.EnabledChannels.Select(x => x.Marker).ToList(), OnCameraShow, combined.Token);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				_log.Error(Markers.System, string.Format(Language.ExternalSystemInitializationError, NameForLog, ex.Message), ex: ex);
				lock (_syncRoot)
				{
					if (Status == NewOrionStatus.Initialized)
					{
						Status = NewOrionStatus.Error;
						ReconnectOnTimer();
					}
				}
			}
			finally
			{
				lock (_syncRoot)
				{
					if (_connectionLifetime == ownConnectionLifetime)
					{
						_connectionLifetime = null;
					}
				}
			}
		}

		private void ReconnectOnTimer()
		{
			Task.Factory.StartNew(
				    async () =>
				    {
					    while (true)
					    {
						    if (_lifeTime.IsCancellationRequested)
						    {
							    return;
						    }

						    await Task.Delay(ReconnectInterval, _lifeTime.Token);

						    lock (_syncRoot)
						    {
							    if (Status == NewOrionStatus.Disabled || Status == NewOrionStatus.Initialized)
							    {
								    return;
							    }

							    if (Status == NewOrionStatus.InProcess)
							    {
								    continue;
							    }

							    if (Status == NewOrionStatus.Error)
							    {
								    Status = NewOrionStatus.InProcess;
								    break;
							    }
						    }
					    }

					    await ReceiveEventsAsync(_remoteHost, _remotePort, _login, _password);
				    },
				    TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// Процедура переключения канала на монитор для открытия .
		/// </summary>
		private void OnCameraShow(Marker channelMarker)
		{
			_orionEventsDispatcher.ShowViewWithCamera(channelMarker, MonitorIdForShow);
		}
	}
}
