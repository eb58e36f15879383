/*
 * Drives the camera pop-up on the object map: it holds the selected camera, an embedded player
 * view model and the last proposed event. SwitchTo passes a camera's marker through
 * TryModifyOnAnalyticsAsync. When an analytics server serves that camera, it makes sure an
 * analyzer channel exists, activates it, rebuilds the player as an analytics player and returns
 * the analyzer's marker; otherwise the mixed player is kept or restored. IsProcess stays raised
 * during an analytics switch until the player starts or fails, or an early exit clears it.
 * OpenArchive plays the archive at an event's timestamp only in mixed mode, and CloseAsync
 * detaches and destroys the player.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Helpers;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.ObjectMap.ViewModels
{
    public class CameraAdornerViewModel : ViewModelBase
    {
        /// <summary>
        /// The field name differs from the property it backs, SinglePlayerViewModel; Catel raises
        /// change notification for each registered property set through SetValue.
        /// </summary>
        public static readonly PropertyData SingleAnalyticsPlayerViewModelProperty = RegisterProperty<CameraAdornerViewModel, SinglePlayerBaseViewModel>(x => x.SinglePlayerViewModel);
        public static readonly PropertyData LastEventProperty = RegisterProperty<CameraAdornerViewModel, MarkerEvent>(x => x.LastEvent);
        public static readonly PropertyData OpenArchiveCommandProperty = RegisterProperty<CameraAdornerViewModel, Command<MarkerEvent>>(x => x.OpenArchiveCommand);
        public static readonly PropertyData CameraProperty = RegisterProperty<CameraAdornerViewModel, ObjectMapCamera>(x => x.Camera);
        public static readonly PropertyData IsAnalyticsAdornerProperty = RegisterProperty<CameraAdornerViewModel, bool>(x => x.IsAnalyticsAdorner);
        public static readonly PropertyData IsProccessProperty = RegisterProperty<CameraAdornerViewModel, bool>(x => x.IsProcess);

        public ObjectMapCamera Camera
        {
            get => GetValue<ObjectMapCamera>(CameraProperty);
            private set => SetValue(CameraProperty, value);
        }

        public bool IsProcess
        {
            get => GetValue<bool>(IsProccessProperty);
            private set => SetValue(IsProccessProperty, value);
        }

        public bool IsAnalyticsAdorner
        {
            get => GetValue<bool>(IsAnalyticsAdornerProperty);
            private set => SetValue(IsAnalyticsAdornerProperty, value);
        }

        public Command<MarkerEvent> OpenArchiveCommand
        {
            get => GetValue<Command<MarkerEvent>>(OpenArchiveCommandProperty);
            // Init-only, so the command is assigned once, in the constructor.
            private init => SetValue(OpenArchiveCommandProperty, value);
        }

		/// <summary>
		/// Для архивного воспроизведения или воспроизведения аналитики
		/// </summary>
		public SinglePlayerBaseViewModel SinglePlayerViewModel
        {
            get => GetValue<SinglePlayerBaseViewModel>(SingleAnalyticsPlayerViewModelProperty);
            private set => SetValue(SingleAnalyticsPlayerViewModelProperty, value);
        }

        public MarkerEvent LastEvent
        {
            get => GetValue<MarkerEvent>(LastEventProperty);
            private set => SetValue(LastEventProperty, value);
        }

        /// <summary>
        /// EventName and ChannelName are computed rather than registered, so they do not notify on
        /// their own; SetProposedEvent and OpenArchive raise the change explicitly.
        /// </summary>
        public string EventName => LastEvent == null ? string.Empty : EventTypeDefaultNames.GetName(LastEvent);
        /// <summary>
        /// Yields null rather than an empty string when the source has no enabled channel.
        /// </summary>
        public string ChannelName => LastEvent?.Source == null ? string.Empty : ChannelsProvider.FindEnabledChannel(LastEvent.Source)?.Name;
		
        private IViewModelFactory ViewModelFactory { get; }
        private IChannelsProvider ChannelsProvider { get; }
        private IServerProvider ServerProvider { get; }

        public CameraAdornerViewModel(IViewModelFactory viewModelFactory, IChannelsProvider channelsProvider, IServerProvider serverProvider)
        {
			ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
			ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));

			// On a new instance the property is still unset, so a mixed player is created here;
			// its PlayStarted and PlayFailed are first subscribed when ReInitializePlayer runs.
			if (SinglePlayerViewModel == null)
            {
                SinglePlayerViewModel = viewModelFactory.CreateViewModel<SingleMixedPlayerViewModel>();
            }
            OpenArchiveCommand = new Command<MarkerEvent>(OpenArchive);
        }

        private void OpenArchive(MarkerEvent ev)
        {
			if (IsAnalyticsAdorner) //we can't open archive for analytics because they're absent 
				return;
			LastEvent = null;
            RaisePropertyChanged(nameof(EventName));
            // LastEvent is cleared even for a null event. The cast below relies on CreatePlayer
            // building the mixed player whenever IsAnalyticsAdorner is false.
            if (ev == null)
                return;
            ((SingleMixedPlayerViewModel)SinglePlayerViewModel)?.PlayArchiveAsync(ev.Timestamp, CancellationToken.None);
        }

        /// <summary>
        /// Нужно создавать новый вьюмодель каждый раз, когда меняются сервер камера, на котором была запущена аналитика
        /// </summary>
        private void ReInitializePlayer()
        {
			// Handlers are detached before Destroy so the discarded player can no longer clear
			// IsProcess. CreatePlayer picks the new player from the current IsAnalyticsAdorner, so
			// callers must set that flag first.
			if (SinglePlayerViewModel != null)
            {
                SinglePlayerViewModel.PlayStarted -= Player_Started;
                SinglePlayerViewModel.PlayFailed -= Player_Failed;
                CatelViewModelHelper.Destroy(SinglePlayerViewModel);
            }
            SinglePlayerViewModel = CreatePlayer();
            SinglePlayerViewModel.PlayStarted += Player_Started;
            SinglePlayerViewModel.PlayFailed += Player_Failed;
        }

		/// <summary>
		/// Создает плеер
		/// </summary>
        private SinglePlayerBaseViewModel CreatePlayer()
        {
            if (IsAnalyticsAdorner)
                return ViewModelFactory.CreateViewModel<SingleAnalyticsPlayerViewModel>();
            else
                return  ViewModelFactory.CreateViewModel<SingleMixedPlayerViewModel>();
        }

		/// <summary>
		/// As async void, callers cannot await it or observe its exceptions. ConfigureAwait(true)
		/// resumes on the captured synchronization context, so the property changes after the await
		/// happen there.
		/// </summary>
		public async void SwitchTo(ObjectMapCamera camera)
		{
			Camera = camera;
			//проверяем камеру, если она аналитическая - подключаемся и отправляем клиента на аналитику
			var marker = camera?.Marker;
			marker = await TryModifyOnAnalyticsAsync(marker).ConfigureAwait(true);

			SinglePlayerViewModel?.SwitchTo(marker);
		}

		private void Player_Started(object sender, EventArgs e)
		{
			IsProcess = false;
		}

        private void Player_Failed(object sender, EventArgs e)
        {
            IsProcess = false;
        }

		/// <summary>
		/// Если камера из оригинального сервера, то вызвращает ее маркер
		/// Если камера аналитическая, то проверяем подключения, переводим клиента на аналитику, переинициализируем плееры
		/// и возвщращаем маркер камеры аналитики
		/// </summary>
		private async Task<Marker> TryModifyOnAnalyticsAsync(Marker marker)
		{
			// A camera counts as analytic when a server with Analytics has a Marker equal to the
			// camera marker cropped to its server part.
			var analyticsServer = ServerProvider.Servers
				.Where(x=>x.Analytics != null)
				.FirstOrDefault(x => x.Marker == marker.CropToServerMarker());
			if (analyticsServer == null)
			{
				if (IsAnalyticsAdorner)
				{
					IsAnalyticsAdorner = false;
					ReInitializePlayer();
				}
				return marker; // это не аналитическая камера, возвращаем камеру как она есть
			}
			// Cleared by the player's PlayStarted or PlayFailed, or directly on an early return.
			IsProcess = true;
            // If no analyzer has this camera as ExternalSource, the server is reconnected and the
            // search is repeated below, so each switch makes at most one reconnect.
            var analyticsChannel = analyticsServer.Channels.FirstOrDefault(channel => channel is IAnalyzer analyzer && analyzer.ExternalSource == marker);
            if (analyticsChannel == null)
                await analyticsServer.ForceReconnectAsync(CancellationToken.None).ConfigureAwait(true);
            analyticsChannel = analyticsServer.Channels.FirstOrDefault(channel => channel is IAnalyzer analyzer && analyzer.ExternalSource == marker);
            if (analyticsChannel == null)
            {
                IsProcess = false;
                return marker; //не удалось подключить к камере
            }
            try
            {
                // Set before ReInitializePlayer so CreatePlayer picks the analytics player; it
                // is cleared again if activation throws.
                IsAnalyticsAdorner = true;
                // If activation throws, the catch block restores mixed mode and the camera's own
                // marker is returned.
                await analyticsServer.Analytics.MacrosExecutor.ActivateOneChannelAsync(analyticsChannel.ChannelID, CancellationToken.None).ConfigureAwait(true);
                ReInitializePlayer();
                // The player is switched to the analyzer channel's marker, not the camera's.
                return analyticsChannel.Marker;
            }
            catch
			{
				IsAnalyticsAdorner = false;
				IsProcess = false;
				// The flag is already false here, so ReInitializePlayer builds a mixed player; the
				// call is skipped when the current player is already mixed.
				if (SinglePlayerViewModel is not SingleMixedPlayerViewModel)
					ReInitializePlayer();
			}
			return marker;
		}

		/// <summary>
		/// Stores an event to display without playing it; both computed names are refreshed because
		/// they derive from LastEvent.
		/// </summary>
		public void SetProposedEvent(MarkerEvent ev)
        {
            LastEvent = ev;
            RaisePropertyChanged(nameof(EventName));
            RaisePropertyChanged(nameof(ChannelName));
        }

        protected override Task CloseAsync()
        {
			if (SinglePlayerViewModel != null)
			{
				SinglePlayerViewModel.PlayStarted -= Player_Started;
                SinglePlayerViewModel.PlayFailed -= Player_Failed;
                CatelViewModelHelper.Destroy(SinglePlayerViewModel);
                // With the reference nulled, the null-conditional call in SwitchTo skips the
                // player after close.
                SinglePlayerViewModel = null; 
			}
			return base.CloseAsync();
        }
    }
}
