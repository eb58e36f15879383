/*
 * Drives a WPF screen that searches the network for ONVIF cameras and lets the user bind them to a
 * server's video channels. The constructor builds the settings model and discovery service from
 * the descriptor, mirrors the server's channel list into item view models, and starts a
 * three-second poll that pushes discovered cameras to the UI thread. The user can drag a
 * discovered camera onto a disabled channel to try an automatic connection. The user can also tick
 * channels and start the master, which then locks itself for a ten-second countdown. A tri-state
 * header check box and the per-channel check boxes keep each other in sync through a re-entrancy
 * counter, and CloseAsync unsubscribes and disposes what the constructor created.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using GongSolutions.Wpf.DragDrop;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.Services;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.UICommon;
using IDropTarget = GongSolutions.Wpf.DragDrop.IDropTarget;
using DragDropEffects = System.Windows.DragDropEffects;

namespace TelreRex.Configurator.ViewModels
{
	/// <summary>
	/// Acts as drag source for discovered cameras and as drop target for channel items.
	/// </summary>
	public class OnvifCamerasDiscoveryViewModel : ViewModelBase, IDragSource, IDropTarget
	{
		public static readonly PropertyData ModelProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, CamerasDiscoverySettings>(x => x.Model);
		public static readonly PropertyData CountdownForStartMasterProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, int>(x => x.CountdownForStartMaster);
		public static readonly PropertyData LoginProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, string>(x => x.Login);
		public static readonly PropertyData PasswordProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, string>(x => x.Password);
		public static readonly PropertyData ServerChannelsNamesProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, IReadOnlyList<string>>(x => x.ServerChannelsNames);
		public static readonly PropertyData ServerChannelsProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, IReadOnlyList<ChannelsItemViewModel>>(x => x.ServerChannels);
		public static readonly PropertyData IsServerChannelsCheckedProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, bool?>(x => x.IsServerChannelsChecked);
		public static readonly PropertyData DiscoveredCamerasProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, IReadOnlyList<DiscoveredOnvifCamera>>(x => x.DiscoveredCameras);
		public static readonly PropertyData ShowSearchProgressProperty = RegisterProperty<OnvifCamerasDiscoveryViewModel, bool>(x => x.ShowSearchProgress);
		private readonly OnvifCamerasDiscoveryDescriptor _settingsDescriptor;
		private readonly ICameraModelDescriptionsService _modelsDescriptions;
		private readonly IDispatcherService _dispatcherService;
		private readonly IViewModelFactory _viewModelFactory;
		private readonly IDialogService _dialogService;
		private readonly ITraceSystem _traceSystem;
		/// <summary>
		/// Polls discovery results every three seconds from construction until CloseAsync disposes
		/// it.
		/// </summary>
		private readonly Timer _timer;
		/// <summary>
		/// Cancelled on close; its token is handed to polling, saving, autoconnect and preview
		/// dialogs so pending work stops with the view model.
		/// </summary>
		private readonly CancellationTokenSource _lifetime;
		private readonly IOnvifCamerasDiscoveryService _onvifCamerasDiscoveryService;
		private readonly ChangeNotificationWrapper _serverChannelsNotifications;
		/// <summary>
		/// Set only while a preview dialog is open, so a Stopped event from the descriptor can
		/// close that dialog.
		/// </summary>
		private CancellationTokenSource? _dialogSession;
		/// <summary>
		/// Ticks the start-master countdown; it is swapped with Interlocked.Exchange so the tick
		/// callback, a restart and CloseAsync each get a given timer back at most once to dispose.
		/// </summary>
		private Timer? _timerForStartMaster;
		/// <summary>
		/// Above zero while SetIsServerChannelsCheckedInternal writes the header check box, which
		/// makes OnPropertyChanged skip pushing that value down to the channels.
		/// </summary>
		private int _ignorePropertyChangedCounter;

		public OnvifCamerasDiscoveryViewModel(OnvifCamerasDiscoveryDescriptor settingsDescriptor, ICameraModelDescriptionsService modelsDescriptions, IDispatcherService dispatcherService, IViewModelFactory viewModelFactory, IDialogService dialogService, ITraceSystem traceSystem)
		{
			_settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
			_modelsDescriptions = modelsDescriptions ?? throw new ArgumentNullException(nameof(modelsDescriptions));
			_dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
			_viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
			_dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
			_traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));

			Model = settingsDescriptor.CreateOnvifCamerasDiscoverySettings();
			MessageQueue = new SnackbarMessageQueue();
			_onvifCamerasDiscoveryService = settingsDescriptor.Server.CreateOnvifCamerasDiscoveryService();
			// Builds the initial channel list directly; later rebuilds come from the collection
			// wrapper subscribed below.
			FillChannelsViewModels();
			_lifetime = new CancellationTokenSource();
			DiscoveryCommand = new Command(Discovery);
			StartMasterCommand = new Command(StartMaster);
			// A due time of zero triggers the first poll at once, followed by one poll every three
			// seconds.
			_timer = new Timer(OnTick!, null, TimeSpan.Zero, TimeSpan.FromSeconds(3));
			// Rebuilds the channel item view models whenever the server's channel collection
			// changes.
			_serverChannelsNotifications = new ChangeNotificationWrapper(_settingsDescriptor.Server.VideoChannels);
			_serverChannelsNotifications.CollectionChanged += ServerChannelsNotificationsOnCollectionChanged;

			_settingsDescriptor.Stopped += OnSettingsDescriptorStopped;
		}

		[Model(SupportIEditableObject = false)]
		public CamerasDiscoverySettings Model
		{
			get => GetValue<CamerasDiscoverySettings>(ModelProperty);
			private set => SetValue(ModelProperty, value);
		}

		public string DialogHostId => "OnvifCamerasDiscoveryViewDialogHostId";

		#region Commands

		public Command DiscoveryCommand { get; }
		public Command StartMasterCommand { get; }

		#endregion

		/// <summary>
		/// Seconds left before StartMaster accepts another run; zero means ready.
		/// </summary>
		public int CountdownForStartMaster
		{
			get => GetValue<int>(CountdownForStartMasterProperty);
			set => SetValue(CountdownForStartMasterProperty, value);
		}

		/// <summary>
		/// Catel maps this onto the same-named property of Model; Drop reads Login and Password
		/// through a delegate when an autoconnect asks for credentials.
		/// </summary>
		[ViewModelToModel]
		public string Login
		{
			get => GetValue<string>(LoginProperty);
			set => SetValue(LoginProperty, value);
		}

		[ViewModelToModel]
		public string Password
		{
			get => GetValue<string>(PasswordProperty);
			set => SetValue(PasswordProperty, value);
		}

		public IReadOnlyList<string> ServerChannelsNames
		{
			get => GetValue<IReadOnlyList<string>>(ServerChannelsNamesProperty);
			private set => SetValue(ServerChannelsNamesProperty, value);
		}

		public IReadOnlyList<ChannelsItemViewModel> ServerChannels
		{
			get => GetValue<IReadOnlyList<ChannelsItemViewModel>>(ServerChannelsProperty);
			private set => SetValue(ServerChannelsProperty, value);
		}

		/// <summary>
		/// Header tri-state: true when every channel is ticked, false when none is, null when
		/// mixed.
		/// </summary>
		public bool? IsServerChannelsChecked
		{
			get => GetValue<bool?>(IsServerChannelsCheckedProperty);
			set => SetValue(IsServerChannelsCheckedProperty, value);
		}

		public IReadOnlyList<DiscoveredOnvifCamera> DiscoveredCameras
		{
			get => GetValue<IReadOnlyList<DiscoveredOnvifCamera>>(DiscoveredCamerasProperty);
			private set => SetValue(DiscoveredCamerasProperty, value);
		}

		public bool ShowSearchProgress
		{
			get => GetValue<bool>(ShowSearchProgressProperty);
			private set => SetValue(ShowSearchProgressProperty, value);
		}

		public SnackbarMessageQueue MessageQueue { get; }

		/// <summary>
		/// Handlers are detached before the channel items and the model are disposed, and the
		/// lifetime token is cancelled before it is disposed so polling, saves, autoconnects and
		/// dialogs waiting on it are cancelled.
		/// </summary>
		protected override Task CloseAsync()
		{
			_settingsDescriptor.Stopped -= OnSettingsDescriptorStopped;
			// Exchanging with null means only one of this call and the countdown callback gets the
			// timer to dispose.
			Interlocked.Exchange(ref _timerForStartMaster, null)?.Dispose();
			_serverChannelsNotifications.CollectionChanged -= ServerChannelsNotificationsOnCollectionChanged;
			_serverChannelsNotifications.UnsubscribeFromAllEvents();
			ClearChannelsViewModelsNotifications();
			foreach (ChannelsItemViewModel viewModel in ServerChannels)
				viewModel.Dispose();

			_timer.Dispose();
			_lifetime.Cancel();
			_lifetime.Dispose();
			Model.Dispose();
			_onvifCamerasDiscoveryService.Dispose();
			return base.CloseAsync();
		}

		private void OnSettingsDescriptorStopped(object? sender, EventArgs eventArgs)
		{
			_dialogSession?.Cancel();
		}

		/// <summary>
		/// Saves the current settings in the background, shows the progress indicator, then clears
		/// old results and starts a new search; the next successful OnTick hides the indicator
		/// again.
		/// </summary>
		private void Discovery()
		{
			// The save task is handed to TaskWatcher without awaiting, so the search starts
			// without waiting for the save; save errors go to the snackbar inside
			// ExecuteApplySettingAsync.
			TaskWatcher.Watch(ExecuteApplySettingAsync(_lifetime.Token), $"{nameof(OnvifCamerasDiscoveryViewModel)}.{nameof(ExecuteApplySettingAsync)} failed");
			ShowSearchProgress = true;
			try
			{
				_onvifCamerasDiscoveryService.Clear();
				_onvifCamerasDiscoveryService.Discovery();
			}
			catch (Exception e)
			{
				MessageQueue.Enqueue($"{Localization.OnvifCamerasDiscoveryError} {e.Message}");
			}
		}

		/// <summary>
		/// Does nothing while a countdown runs. Each ticked channel is disabled and switched to
		/// auto-connect state before the service starts the master, and only then does the
		/// ten-second lockout begin; an exception is shown in the snackbar and skips the countdown.
		/// </summary>
		private void StartMaster()
		{
			if (CountdownForStartMaster > 0)
				return;
			try
			{
				foreach (ChannelsItemViewModel viewModel in ServerChannels.Where(item => item.IsChecked))
				{
					viewModel.Channel.Disable();
					viewModel.Channel.SetAutoConnectToOnvifCameraState();
				}
				_onvifCamerasDiscoveryService.StartMaster();
				StartCountdown();
			}
			catch (Exception e)
			{
				MessageQueue.Enqueue(e.Message);
			}
		}

		private void StartCountdown()
		{
			// Example: starting at 10, the timer decrements once per second after a one-second
			// delay and reaches 0 on the tenth tick, when the callback disposes its own timer.
			CountdownForStartMaster = 10;
			Timer timer = new Timer(_ => {
				CountdownForStartMaster--;
				if (CountdownForStartMaster <= 0)
				{
					Interlocked.Exchange(ref _timerForStartMaster, null)?.Dispose();
				}
			}, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
			// Installs the new timer and disposes any previous countdown timer it replaces.
			Interlocked.Exchange(ref _timerForStartMaster, timer)?.Dispose();
		}

		/// <summary>
		/// Fetches results off the UI thread because of ConfigureAwait(false), then marshals the
		/// assignment to the dispatcher. On failure the list keeps its old value and the progress
		/// indicator stays on.
		/// </summary>
		private async void OnTick(object state)
		{
			IReadOnlyList<DiscoveredOnvifCamera> cameras;
			try
			{
				cameras = await _onvifCamerasDiscoveryService.GetDiscoveredOnvifCamerasAsync(_lifetime.Token).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				MessageQueue.Enqueue($"{Localization.GetDiscoveredCamerasError} {e.Message}");
				return;
			}

			_dispatcherService.BeginInvokeIfRequired(() =>
			{
				DiscoveredCameras = cameras;
				if (ShowSearchProgress)
					ShowSearchProgress = false;
			});
		}

		private IDisposable CreateIgnorePropertyChangedMonitor()
		{
			// The counter is incremented when the token is created and decremented when it is
			// disposed; Interlocked keeps nested uses balanced.
			return new DisposableToken(this, _ => Interlocked.Increment(ref _ignorePropertyChangedCounter), _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
		}

		/// <summary>
		/// A header change made by the user is copied to every channel that is not in auto-connect
		/// state, and null counts as unchecked. Writes made through
		/// SetIsServerChannelsCheckedInternal bypass this, so recomputing the header from the
		/// channels never overwrites their individual states.
		/// </summary>
		protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
		{
			if (_ignorePropertyChangedCounter > 0)
			{
				base.OnPropertyChanged(args);
				return;
			}

			if (args.PropertyName == nameof(IsServerChannelsChecked))
			{
				bool value = (bool?)args.NewValue == true;
				foreach (ChannelsItemViewModel viewModel in ServerChannels)
				{
					if (!viewModel.IsStateAutoConnectToOnvifCamera)
						viewModel.IsChecked = value;
				}
			}
			base.OnPropertyChanged(args);
		}

		/// <summary>
		/// Writes the header without cascading to the channels; equal values are skipped to avoid a
		/// needless notification.
		/// </summary>
		private void SetIsServerChannelsCheckedInternal(bool? value)
		{
			if (IsServerChannelsChecked == value)
				return;
			using (CreateIgnorePropertyChangedMonitor())
				IsServerChannelsChecked = value;
		}

		private void ServerChannelsNotificationsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			FillChannelsViewModels();
		}

		private void FillChannelsViewModels()
		{
			// Old item handlers are detached before ServerChannels is replaced, and the header is
			// reset to false because the new items start from their own state.
			ClearChannelsViewModelsNotifications();
			SetIsServerChannelsCheckedInternal(false);
			ServerChannelsNames = _settingsDescriptor.Server.VideoChannels.Select(cam => cam.Name).ToArray();
			ServerChannels = _settingsDescriptor.Server.VideoChannels.Select(cam => new ChannelsItemViewModel(cam, Preview, _dispatcherService)).ToArray();
			foreach (ChannelsItemViewModel viewModel in ServerChannels)
				viewModel.PropertyChanged += ChannelsItemViewModelOnPropertyChanged;
		}

		private void ClearChannelsViewModelsNotifications()
		{
			// ServerChannels is still null on the first call from the constructor, before it has
			// been assigned.
			if (ServerChannels == null!)
				return;
			foreach (ChannelsItemViewModel viewModel in ServerChannels)
				viewModel.PropertyChanged -= ChannelsItemViewModelOnPropertyChanged;
		}

		/// <summary>
		/// Recomputes the header from all items. With three channels and two ticked, neither All
		/// holds and the header becomes null; with zero channels both All calls return true, so the
		/// header becomes true.
		/// </summary>
		private void ChannelsItemViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName != nameof(ChannelsItemViewModel.IsChecked))
				return;
			bool allChecked = ServerChannels.All(item => item.IsChecked);
			bool allUnchecked = ServerChannels.All(item => !item.IsChecked);
			if (allChecked)
				SetIsServerChannelsCheckedInternal(true);
			else if (allUnchecked)
				SetIsServerChannelsCheckedInternal(false);
			else
				SetIsServerChannelsCheckedInternal(null);
		}

		private void ExecuteRefresh()
		{
			Model.Dispose();
			Model = _settingsDescriptor.CreateOnvifCamerasDiscoverySettings();
		}

		/// <summary>
		/// Save failures are reported in the snackbar instead of being thrown.
		/// </summary>
		private async Task ExecuteApplySettingAsync(CancellationToken cancellationToken)
		{
			try
			{
				await Model.SaveAsync(_traceSystem.Trace, cancellationToken);
			}
			catch (Exception e)
			{
				MessageQueue.Enqueue($"{Localization.SetSettingError} {e.Message}");
			}
		}

		/// <summary>
		/// Opens a preview dialog for the channel that closes when either the view model closes or
		/// the descriptor stops; _dialogSession refers to this session only while the dialog is
		/// open.
		/// </summary>
		private async void Preview(ChannelsItemViewModel? channelViewModel)
		{
			var viewModel = _viewModelFactory.CreateViewModel<PreviewChannelViewModel>(channelViewModel);
			using CancellationTokenSource session = new CancellationTokenSource();
			_dialogSession = session;
			using CancellationTokenSource combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, session.Token);
			await _dialogService.ShowDialogAsync(viewModel, DialogHostId, combined.Token);
			_dialogSession = null;
		}

		void IDropTarget.DragOver(IDropInfo dropInfo)
		{
			// Only a disabled channel whose enable countdown is below 1 gets the highlight and
			// copy effect.
			if (dropInfo.TargetItem is ChannelsItemViewModel channelVM && !channelVM.IsEnabled && channelVM.CountdownForIsChannelEnabled < 1)
			{
				dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
				dropInfo.Effects = DragDropEffects.Copy;
			}
		}

		void IDropTarget.Drop(IDropInfo dropInfo)
		{
			if (dropInfo.Data is DiscoveredOnvifCamera camera && dropInfo.TargetItem is ChannelsItemViewModel channelVM)
			{
				// The autoconnect runs in the background from the camera's address and port into
				// the target channel, and the credentials delegate reads Login and Password only
				// when invoked.
				TaskWatcher.Watch(ServerChannelsSetupViewModel.TryAutoconnectAsync(camera.Address, camera.Port, _modelsDescriptions, () => new Credential(Login, Password), _traceSystem.Trace, channelVM, MessageQueue, _lifetime.Token), $"TryAutoconect({camera.Address}:{camera.Port})");
			}
		}

		void IDragSource.StartDrag(IDragInfo dragInfo)
		{
			dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
			// The dragged object is the camera itself, which Drop matches as a
			// DiscoveredOnvifCamera.
			dragInfo.Data = dragInfo.SourceItem;
		}

		bool IDragSource.CanStartDrag(IDragInfo dragInfo)
		{
			// Only cameras with no hardware conflict and a negative CamIndex can be dragged.
			return dragInfo.SourceItem is DiscoveredOnvifCamera { HwConflict: false, CamIndex: < 0 };
		}

		void IDragSource.Dropped(IDropInfo dropInfo)
		{
		}

		void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
		{
		}

		void IDragSource.DragCancelled()
		{
		}

		bool IDragSource.TryCatchOccurredException(Exception exception)
		{
			return true;
		}
	}
}
