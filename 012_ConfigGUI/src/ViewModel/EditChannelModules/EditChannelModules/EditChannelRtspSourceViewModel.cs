/*
 * View model for an RTSP channel source. It splits the stored source URL into path, login and
 * password, and rebuilds it with escaped credentials when connecting, writing the result to
 * ChannelInfo.AnalyticsChannel.Source and calling the _changeSource callback.
 * OnParameterInitialized must run first: it unpacks the owner's tuple, subscribes to SaveSettings
 * and loads the current source. Editing Login, Password or UrlPath tears the connection down and
 * clears the stored source. A lost-availability event from the video controller does the same, and
 * each save recomputes IsCanDebugMode, which is forwarded to the owner through _changeDebugMode.
 */
using System;
using System.Windows.Input;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using Config.GUI.Helpers.Wpf;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK.Http;
using TelreRex.UICommon;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules
{
	public class EditChannelRtspSourceViewModel : HttpServiceViewModel<EditChannelRtspSource, DataModel>
	{
		private IVideoControllerManager _videoController;
		private IDebugModeController _debugModeController;
		/// <summary>
		/// Owner callback run after every change to the channel's Source so the rest of the UI can
		/// refresh.
		/// </summary>
		private Action _changeSource;
		private Action<bool> _changeDebugMode;
		private ISaveSettingsProvider _saveSettingsProvider;
		private string _urlPath;
		private string _login;
		private string _password;
		private bool _isCanDebugMode;
		private volatile bool _isConnectAction;
		/// <summary>
		/// Re-entry guard for DisconnectServerAsync; it is reset in a finally block, so an
		/// exception cannot leave it stuck.
		/// </summary>
		private bool _isDisconnectAction;

		public IVisualConnector VisualConnector { get; private set; }

		private ChannelInfo ChannelInfo { get; set; }

		public ICommand ConnectServerCommand { get; }

		/// <summary>
		/// Путь к ресурсу сервера
		/// </summary>
		public string UrlPath
		{
			get => _urlPath;
			set
			{
				// Skipping equal values matters because every raised UrlPath change triggers a
				// disconnect in OnPropertyChanged.
				if (Equals(_urlPath, value)) return;

				_urlPath = value;
				OnPropertyChanged();
			}
		}

		public string Login
		{
			get => _login;
			set => RaisePropertyChanged(ref _login, value);
		}

		public string Password
		{
			get => _password;
			set => RaisePropertyChanged(ref _password, value);
		}

		/// <summary>
		/// Доступность режима отладки
		/// </summary>
		public bool IsCanDebugMode
		{
			get => _isCanDebugMode;
			set
			{
				if (Equals(_isCanDebugMode, value)) return;

				_isCanDebugMode = value;
				OnPropertyChanged();
				// The owner is told about the new value only after listeners of this property have
				// been notified.
				_changeDebugMode?.Invoke(IsCanDebugMode);
			}
		}

		[UsedImplicitly]
		public EditChannelRtspSourceViewModel([NotNull] AnalyticServiceHttp httpService) : base(httpService)
		{
			ConnectServerCommand = new CommandHandler(ConnectServerAsync, null);
		}

		private void Initialize()
		{
			// An empty source shows the "not set" status and leaves the fields, the save button
			// and the owner untouched.
			string url = ChannelInfo.AnalyticsChannel.Source;
			if (string.IsNullOrWhiteSpace(url))
			{
				VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
				return;
			}
			var uri = new Uri(url);
			// ConstructUriBuilder writes the backing fields directly, so loading raises no
			// property changes and therefore no disconnect; the returned Uri is not needed here.
			ConstructUriBuilder(uri.OriginalString);
			_saveSettingsProvider.IsSaveBtnEnabled = true;
			_changeSource();
		}

		private Uri ConstructUriBuilder(string data)
		{
			if (Uri.TryCreate(data, UriKind.Absolute, out var uri))
			{
				var host = uri.Host;
				// Uri reports a non-positive port when the URL has none and the scheme has no
				// known default, so 554 is filled in.
				ushort port = (ushort)(uri.Port > 0 ? uri.Port : 554);
				uri.GetUsernamePassword(out var login, out var password);
				// Credentials found in the URL replace the stored ones only when non-empty;
				// otherwise earlier values are kept.
				if (!string.IsNullOrEmpty(login)) _login = login;
				if (!string.IsNullOrEmpty(password)) _password = password;
                _urlPath = $"{uri.Scheme}://{host}:{port}{uri.AbsolutePath}";
				if ( string.IsNullOrEmpty(Login) && string.IsNullOrEmpty(Password) )
					return new Uri($"{uri.Scheme}://{host}:{port}{uri.AbsolutePath}");
				else 
					return new Uri($"{uri.Scheme}://{Uri.EscapeDataString(Login ?? string.Empty)}:{Uri.EscapeDataString(Password ?? string.Empty)}@{host}:{port}{uri.AbsolutePath}");
			}
			return new Uri(_urlPath);
		}

		public override void Dispose()
		{
			_saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
			base.Dispose();
		}

		/// <summary>
		/// Parameter must be exactly this eight-element tuple, or the cast throws; the fourth
		/// Action and the nested manager and Action are ignored.
		/// </summary>
		protected override void OnParameterInitialized()
		{
			(ChannelInfo channel,
				_saveSettingsProvider,
				_changeSource,
				_,
				_changeDebugMode,
				_videoController,
				VisualConnector,
				(_debugModeController, _, _)) =
				((ChannelInfo, ISaveSettingsProvider, Action, Action<bool>, Action<bool>,
				IVideoControllerManager, IVisualConnector, (IDebugModeController, ServerConnectManager, Action<bool>)))Parameter;
			ChannelInfo = channel;
			// This is paired with the unsubscribe in Dispose.
			_saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
			
			Initialize();
		}

		private void VideoRealtimeController_ConnectionFailed(object sender, EventArgs e)
		{
			_saveSettingsProvider.IsSaveBtnEnabled = false;
			ChannelInfo.AnalyticsChannel.Source = null;
			_changeSource();
		}

		/// <summary>
		/// After a save, the saved and current sources are allowed to differ when debug
		/// availability is evaluated.
		/// </summary>
		private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs e)
		{
			UpdateWebSocketButtonState(true);
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			switch (propertyName)
			{
				case nameof(Login):
				case nameof(Password):
				case nameof(UrlPath):
					// Any edit to connection data drops the running connection; the task is handed
					// to TaskWatcher with an error label instead of being awaited.
					TaskWatcher.Watch(DisconnectServerAsync(), "Error server Disconect");
					break;
			}
		}

		private void SetSource()
		{
			try
			{
				var uri = ConstructUriBuilder(_urlPath);
				ChannelInfo.AnalyticsChannel.Source = uri.ToString();
				_changeSource();
			}
			catch (Exception ex)
			{
				// The exception is logged to the console and rethrown unchanged.
				Console.WriteLine(ex);
				throw;
			}
		}

		/// <summary>
		/// Runs synchronously despite its name. It does nothing unless _urlPath parses as an
		/// absolute URI. It stops playback, clears save messages, disables saving and shows
		/// "Connecting" before the controller is initialised with the credential-bearing URI and
		/// the source is stored.
		/// </summary>
		private void ConnectServerAsync()
		{
			if (_isConnectAction) return;
			if (!Uri.TryCreate(_urlPath, UriKind.Absolute, out _)) return;
			_videoController.StopPlayer();
			_isConnectAction = true;
			_saveSettingsProvider.ErrorSaveText = null;
			_saveSettingsProvider.SuccesSaveText = null;
			_saveSettingsProvider.IsSaveBtnEnabled = false;
			ClearVisual();
			VisualConnector.ChangeStatus(ConnectionStatusType.Connecting, "Подключение");
			_isConnectAction = false;

			var uri = ConstructUriBuilder(_urlPath);
			_videoController.Initialize(uri);
			// This subscription is removed again in DisconnectServerAsync.
			_videoController.VideoRealtimeController.AvailabilityChanged += VideoRealtimeController_AvailabilityChanged;
			SetSource();
		}

		/// <summary>
		/// An async void event handler; only a transition to unavailable reacts, flagging
		/// NoAccessToVideo and disconnecting.
		/// </summary>
		private async void VideoRealtimeController_AvailabilityChanged(object sender, RealtimeControllerBase.AvailabilityChangedEventArgs e)
		{
			if (e.Available)
				return;

			_videoController.NoAccessToVideo = true;
			await DisconnectServerAsync().ConfigureAwait(false);
		}

		private async System.Threading.Tasks.Task DisconnectServerAsync()
		{
			if (_isDisconnectAction) return;
			_saveSettingsProvider.IsSaveBtnEnabled = false;
			try
			{
				_isDisconnectAction = true;
				if (_videoController.VideoRealtimeController != null)
					_videoController.VideoRealtimeController.AvailabilityChanged -= VideoRealtimeController_AvailabilityChanged;
				_videoController.StopPlayer();

				// After stopping the player it waits briefly and resumes on the captured context
				// for the visual cleanup. _changeSource is then marshalled explicitly to the WPF
				// dispatcher.
				await System.Threading.Tasks.Task.Delay(100).ConfigureAwait(true);
				ClearVisual();
				ChannelInfo.AnalyticsChannel.Source = null;
				System.Windows.Application.Current.Dispatcher.Invoke(_changeSource);
			}
			finally
			{
				_isDisconnectAction = false;
			}
		}

		private void UpdateWebSocketButtonState(bool afterSave)
		{
			// Without a channel, debug mode is forced off before returning.
			if (ChannelInfo?.AnalyticsChannel == null) IsCanDebugMode = false;
			if (ChannelInfo?.AnalyticsChannel == null) return;
			var originalChannel = ChannelInfo.AnalyticsChannel?.GetChannelOriginal();
			// Debug mode needs a saved source and an enabled channel; unless afterSave is set it also
			// needs the current source to equal the saved one.
			IsCanDebugMode = !string.IsNullOrEmpty(originalChannel?.Source)
											   && ChannelInfo.AnalyticsChannel.IsEnabled
											   && (afterSave || originalChannel.Source == ChannelInfo.AnalyticsChannel.Source);
		}

		private void ClearVisual()
		{
			// The main video and status are reset only when neither the WebSocket stream nor the
			// domination video is in use.
			if (!_videoController.WebSocketStreamUse && _videoController.DominationVideoConnected == false)
			{
				VisualConnector.StopMainVideo();
				VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
			}
		}
	}
}
