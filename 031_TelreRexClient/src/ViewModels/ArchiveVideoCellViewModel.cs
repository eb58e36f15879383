/*
 * Binds one archive player to a video cell and exposes its playback, export, audio and
 * sensor-event state to the view. SetPlayer attaches or detaches the player and sets the channel,
 * and Subscribe and Unsubscribe wire or unwire player events and create or destroy the controls
 * view model. Player property changes drive the gap flag and move every sensor event cache to the
 * current position. Channel permission changes pause or resume playback and audio. Opening the
 * export panel fills it from a parameters cache, and closing it saves the values back, with
 * AcceptWaiting making the close wait until the open has finished.
 */
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.Threading;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.ClientCore.Helpers;
using TelreRex.Play;
using TelreRex.Play.Rendering;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
	public class ArchiveVideoCellViewModel : VideoCellBaseViewModel
	{
		/// <summary>
		/// Collects errors raised by the player; SetPlayer passes it to Watch, and StartAudio
		/// empties it before audio starts again.
		/// </summary>
		private readonly ErrorsContainer _errorsContainer;
		public static readonly PropertyData ControlsViewModelProperty = RegisterProperty<ArchiveVideoCellViewModel, PlayerControlsViewModel>(x => x.ControlsViewModel);
		public static readonly PropertyData ExportViewModelProperty = RegisterProperty<ArchiveVideoCellViewModel, ExportVideoCellsViewModel>(x => x.ExportViewModel);
		public static readonly PropertyData IsGapProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.IsGap);
		public static readonly PropertyData PopupExportControlIsOpenProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.PopupExportControlIsOpen);
		public static readonly PropertyData CanReadArchiveProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.CanReadArchive);
		public static readonly PropertyData CanExportProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.CanExport);
		public static readonly PropertyData HasLimitConnectionErrorProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.HasLimitConnectionError);
		/// <summary>
		/// These three flags default to true and then follow TitleOptions one way through the
		/// ViewModelToModel mapping.
		/// </summary>
		public static readonly PropertyData ARVisibleChannelProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.ARVisibleChannel, true);
		public static readonly PropertyData ARVisibleDateProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.ARVisibleDate, true);
		public static readonly PropertyData ARVisibleTimeProperty = RegisterProperty<ArchiveVideoCellViewModel, bool>(x => x.ARVisibleTime, true);
		public static readonly PropertyData RecordIntervalDescriptionBuilderProperty = RegisterProperty<ArchiveVideoCellViewModel, IRecordIntervalDescriptionBuilder>(x => x.RecordIntervalDescriptionBuilder);
		public static readonly PropertyData CloseButtonClickCommandProperty = RegisterProperty<ArchiveVideoCellViewModel, Command>(x => x.CloseButtonClickCommand);
		/// <summary>
		/// IsGap uses the forward threshold when playing forward and the backward one otherwise, so
		/// a 2 second jump sets the flag when playing forward but not when playing backward.
		/// </summary>
		private static readonly TimeSpan MinGapThresholdForward = TimeSpan.FromSeconds(1);
		private static readonly TimeSpan MinGapThresholdBackward = TimeSpan.FromSeconds(3);

		public bool IsGap
		{
			get => GetValue<bool>(IsGapProperty);
			private set => SetValue(IsGapProperty, value);
		}
		public PlayerControlsViewModel ControlsViewModel
		{
			get => GetValue<PlayerControlsViewModel>(ControlsViewModelProperty);
			private set => SetValue(ControlsViewModelProperty, value);
		}

		public ExportVideoCellsViewModel ExportViewModel
		{
			get => GetValue<ExportVideoCellsViewModel>(ExportViewModelProperty);
			private set => SetValue(ExportViewModelProperty, value);
		}

		public IRecordIntervalDescriptionBuilder RecordIntervalDescriptionBuilder
		{
			get => GetValue<IRecordIntervalDescriptionBuilder>(RecordIntervalDescriptionBuilderProperty);
			private set => SetValue(RecordIntervalDescriptionBuilderProperty, value);
		}

		public Command CloseButtonClickCommand
		{
			get => GetValue<Command>(CloseButtonClickCommandProperty);
			set => SetValue(CloseButtonClickCommandProperty, value);
		}

		public bool PopupExportControlIsOpen
		{
			get => GetValue<bool>(PopupExportControlIsOpenProperty);
			set => SetValue(PopupExportControlIsOpenProperty, value);
		}

		public bool CanReadArchive
		{
			get => GetValue<bool>(CanReadArchiveProperty);
			private set => SetValue(CanReadArchiveProperty, value);
		}

		public bool CanExport
		{
			get => GetValue<bool>(CanExportProperty);
			private set => SetValue(CanExportProperty, value);
		}

		public bool HasLimitConnectionError
		{
			get => GetValue<bool>(HasLimitConnectionErrorProperty);
			private set => SetValue(HasLimitConnectionErrorProperty, value);
		}

		[ViewModelToModel("TitleOptions", nameof(TitleOptions.ARVisibleChannel), Mode = ViewModelToModelMode.OneWay)]
		public bool ARVisibleChannel => GetValue<bool>(ARVisibleChannelProperty);

		[ViewModelToModel("TitleOptions", nameof(TitleOptions.ARVisibleDate), Mode = ViewModelToModelMode.OneWay)]
		public bool ARVisibleDate => GetValue<bool>(ARVisibleDateProperty);

		[ViewModelToModel("TitleOptions", nameof(TitleOptions.ARVisibleTime), Mode = ViewModelToModelMode.OneWay)]
		public bool ARVisibleTime => GetValue<bool>(ARVisibleTimeProperty);

		/// <summary>
		/// Set by SetPlayer; Unsubscribe, Clear and CloseAsync set it back to null, so members that
		/// dereference it directly need an attached player.
		/// </summary>
		public ArchivePlayer ArchivePlayer { get; private set; }

		/// <summary>
		/// Must be true for IsGap to ever turn on.
		/// </summary>
		protected bool UseTimeGap
		{
			get; set;
		} = true;

		/// <summary>
		/// Records whether the player was playing when archive access was lost, so playback resumes
		/// only if it was playing before.
		/// </summary>
		private bool Played
		{
			get; set;
		}

		/// <summary>
		/// SetExportPanel suspends it while it builds the panel and resumes it afterwards, and
		/// CloseExportPanel waits on it before tearing the panel down.
		/// </summary>
		private AcceptWaiting AcceptWaiting
		{
			get;
		} = new AcceptWaiting();

		private ExportParametersCache ExportParametersCache
		{
			get;
		} = new(TimeSpan.FromMinutes(6));

		/// <summary>
		/// Holds IsRequestingAudio from the moment the audio archive became unreadable, so audio is
		/// restarted only if it was on before.
		/// </summary>
		private bool WasAudioEnabled
		{
			get; set;
		}

		public Command SetExportPanelCommand
		{
			get;
		}

		public Command FrameForwardCommand
		{
			get;
		}

		public Command FrameBackwardCommand
		{
			get;
		}

		public Command<ShowBackupArgs> ShowBackupCommand
		{
			get; set;
		}

		public ObservableCollection<IArchivedSensorViewModel> GlyphsSensors
		{
			get;
		}

		/// <summary>
		/// Kept parallel to GlyphsSensors, with one cache per archived sensor, and moved to the
		/// player position on each Position change.
		/// </summary>
		public List<SensorEventsCaching> EventsCache
		{
			get;
		}

		public ArchiveVideoCellViewModel(
			VideoCell videoCell,
			ITitleOptions titleOptions,
			IAppOptions appOptions,
			IViewModelFactory viewModelFactory,
			IVideoOptions videoOptions,
			IServerProvider serverProvider,
			IChannelsProvider channelsProvider,
			IBackgroundTaskProvider backgroundTaskProvider,
			IChannelDisplaySettingsService channelDisplaySettingsService,
			IVideoModesService videoModesService)
			: base(videoCell, appOptions, titleOptions, videoOptions, viewModelFactory, channelsProvider, backgroundTaskProvider, channelDisplaySettingsService, videoModesService)
		{
			_errorsContainer = new ErrorsContainer();
			RecordIntervalDescriptionBuilder = new RecordIntervalDescriptionCache(serverProvider);
			FrameForwardCommand = new Command(FrameForward, CanFrameForwardExecute);
			// Both frame-step commands share one predicate, so both are disabled while digital
			// zoom is active.
			FrameBackwardCommand = new Command(FrameBackward, CanFrameForwardExecute);
			SetExportPanelCommand = new Command(SetExportPanel, tag: SecurityCommandsTags.ExportVideoCommandTag);
			// Runs after SetExportPanelCommand is assigned, because it reads that command's
			// CanExecute.
			UpdateCanExport();
			((INotifyCollectionChanged)Glyphs).CollectionChanged += OnCollectionChanged;

			GlyphsSensors = new(
				Glyphs
					.OfType<SensorViewModel>()
					.Select(x => x.CreateArchivedViewModel())
			);
			// Sensor glyphs that do not also implement IArchivedSensorViewModel are closed,
			// because their archived view models were created above and replace them in
			// GlyphsSensors.
			foreach (SensorViewModel sensor in Glyphs.OfType<SensorViewModel>())
			{
				if (sensor is IArchivedSensorViewModel)
				{
					continue;
				}
				sensor.CloseViewModelAsync(false);
			}
			EventsCache = GlyphsSensors
				.Select(x => ViewModelFactory.CreateViewModel<SensorEventsCaching>(x))
				.ToList();
			// Unsubscribed in CloseAsync, so a closed cell no longer reacts to export permission
			// changes.
			SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged += ExportCommandTag_CanExecuteChanged;
		}
		/// <summary>
		/// Keeps GlyphsSensors and EventsCache in step with Glyphs; only items implementing
		/// IArchivedSensorViewModel count, and Replace, Move and Reset are ignored.
		/// </summary>
		private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					foreach (var item in e.NewItems)
					{
						if (item is IArchivedSensorViewModel sensor)
						{
							GlyphsSensors.Add(sensor);
							var cache = ViewModelFactory.CreateViewModel<SensorEventsCaching>(sensor);
							EventsCache.Add(cache);
							// The new cache is moved at once to the current player position so it
							// matches the existing caches.
							cache.SetTime(ArchivePlayer.Position);
						}
					}
					break;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					foreach (var item in e.OldItems)
					{
						if (item is IArchivedSensorViewModel sensor)
						{
							GlyphsSensors.Remove(sensor);
							// A removal closes every cache and rebuilds the list from the
							// remaining sensors; with three sensors, removing one closes three
							// caches and creates two.
							foreach (var cache in EventsCache)
							{
								cache.CloseViewModelAsync(false);
							}
							EventsCache.Clear();
							foreach (var cache in GlyphsSensors.Select(x => ViewModelFactory.CreateViewModel<SensorEventsCaching>(x)).ToList())
							{
								EventsCache.Add(cache);
							}
						}
					}
					break;
			}
		}
		/// <summary>
		/// Export permission changed, so the command's CanExecute and the CanExport binding are
		/// both refreshed.
		/// </summary>
		private void ExportCommandTag_CanExecuteChanged(object sender, EventArgs e)
		{
			SetExportPanelCommand.RaiseCanExecuteChanged();
			UpdateCanExport();
		}

		private void UpdateCanExport()
		{
			// Evaluates to false when the command is still null.
			CanExport = SetExportPanelCommand?.CanExecute() ?? false;
		}

		private void FrameBackward()
		{
			ArchivePlayer?.FrameBackward();
		}

		private void FrameForward()
		{
			ArchivePlayer?.FrameForward();
		}

		private bool CanFrameForwardExecute()
		{
			return !DigitalZoom.IsActive;
		}

		#region VideoCellBaseViewModel implementation (override)

		/// <summary>
		/// The old player is unsubscribed only when a channel is set. A null player clears the
		/// channel and the player; any other player is cast to ArchivePlayer, which throws if it is
		/// another type.
		/// </summary>
		public override void SetPlayer(IVideoPlayer player)
		{
			if (Channel != null)
			{
				Unsubscribe();
			}
			if (player == null)
			{
				SetChannel(null);
				ArchivePlayer = null;
				return;
			}
			ArchivePlayer = (ArchivePlayer)player;
			SetChannel(ArchivePlayer.Channel);
			Watch(_errorsContainer);
		}

		public override void Clear()
		{
			// The player is detached before the base class clears its own state.
			SetPlayer(null);
			base.Clear();
		}

		/// <summary>
		/// Event handlers are detached first, then SetPlayer(null) stops the player, closes the
		/// export panel and destroys the controls, then every archived sensor is closed before the
		/// base class closes.
		/// </summary>
		protected override async Task CloseAsync()
		{
			SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged -= ExportCommandTag_CanExecuteChanged;
			((INotifyCollectionChanged)Glyphs).CollectionChanged -= OnCollectionChanged;
			SetPlayer(null);
			await Task.WhenAll(GlyphsSensors.Select(s => s.CloseViewModelAsync(false)));
			await base.CloseAsync();
		}

		private void SetExportPanel()
		{
			// _channel может стать null в процессе
			if (Channel?.Server?.Archive == null)
				return;
			// Holds CloseExportPanel back until the panel is fully built.
			AcceptWaiting.Suspend();
			// A fresh export view model is created on each open; CloseExportPanel destroys it and
			// sets the property back to null.
			ExportViewModel = ViewModelFactory.CreateViewModel<ExportVideoCellsViewModel>();
			ExportViewModel.SetChannels(new[]
			{
				Channel
			});
			ExportViewModel.Close += ExportViewModelOnClose;
			// Valid calendar days are copied only when the timeline has a position.
			if (ControlsViewModel?.TimelinePosition != null)
			{
				ControlsViewModel.UpdateCalendar();
				ExportViewModel.SetCalendarValidDays(ControlsViewModel.CalendarValidDays);
			}
			// With no timeline position, the panel starts ten minutes before now, so at 12:00 the
			// start is 11:50.
			DateTime start = ControlsViewModel?.TimelinePosition ?? DateTime.Now.AddMinutes(-10);
			// A recent saved selection may replace the defaults here; the cache was created with a
			// six-minute lifetime.
			var parameters = ExportParametersCache.GetOrDefault(start);
			ExportViewModel.StartTime = parameters.startTime;
			ExportViewModel.EndTime = parameters.endTime;
			ExportViewModel.ExportAudio = parameters.audio;
			AcceptWaiting.Resume();
		}

		private void ExportViewModelOnClose(object sender, EventArgs e)
		{
			PopupExportControlIsOpen = false;
		}

		/// <summary>
		/// Blocks the calling thread until a running SetExportPanel resumes AcceptWaiting. If a
		/// panel exists, it saves its start, end and audio choice for the next open and then
		/// destroys it; otherwise it only waits.
		/// </summary>
		public void CloseExportPanel()
		{
			AcceptWaiting.WaitAsync().WaitAndUnwrapException();
			if (ExportViewModel != null)
			{
				ExportViewModel.Close -= ExportViewModelOnClose;
				ExportParametersCache.Save(ExportViewModel.StartTime, ExportViewModel.EndTime, ExportViewModel.ExportAudio);
				CatelViewModelHelper.Destroy(ExportViewModel);
				ExportViewModel = null;
			}
		}

		#endregion

		#region Player events handling

		/// <summary>
		/// These four methods forward to ControlsViewModel, which exists only between Subscribe and
		/// Unsubscribe.
		/// </summary>
		public override void NextSpeed()
		{
			ControlsViewModel.NextSpeed();
		}

		public override void PreviousSpeed()
		{
			ControlsViewModel.PreviousSpeed();
		}

		public override void PlayForward()
		{
			ControlsViewModel.PlayForward();
		}

		public override void PlayBackward()
		{
			ControlsViewModel.PlayBackward();
		}

		#region VideoCellBaseViewModel implementation (override)

		protected override Snapshot<BitmapSource> GetFrameSnapshot()
		{
			// Needs an attached player, since ArchivePlayer is dereferenced without a null check.
			return ArchivePlayer.GetFrameSnapshot();
		}

		protected override void StartAudio()
		{
			// Errors from earlier playback are cleared so they are not shown once audio restarts.
			_errorsContainer.ClearErrors();
			ArchivePlayer?.StartAudio();
		}

		protected override void StopAudio()
		{
			ArchivePlayer?.StopAudio();
		}

		/// <summary>
		/// The player is stopped and released first, then the export panel is closed, then the
		/// controls view model is destroyed.
		/// </summary>
		protected override void Unsubscribe()
		{
			if (ArchivePlayer != null)
			{
				ArchivePlayer.PropertyChanged -= ArchivePlayer_PropertyChanged;
				ArchivePlayer.Error -= ArchivePlayerOnError;
				ArchivePlayer.Stop();
				ArchivePlayer = null;
			}
			CloseExportPanel();
			if (ControlsViewModel != null)
				CatelViewModelHelper.Destroy(ControlsViewModel);
			ControlsViewModel = null;
		}

		/// <summary>
		/// Starts the player and copies its IsRequestingAudio before subscribing, so the cell
		/// begins with the player's current audio state.
		/// </summary>
		protected override void Subscribe()
		{
			ArchivePlayer.Start(this, this);
			IsRequestingAudio = ArchivePlayer.IsRequestingAudio;
			ArchivePlayer.PropertyChanged += ArchivePlayer_PropertyChanged;
			ArchivePlayer.Error += ArchivePlayerOnError;
			ControlsViewModel = ViewModelFactory.CreateViewModel<PlayerControlsViewModel>(ArchivePlayer);
		}

		private void ArchivePlayerOnError(object sender, IErrorDescriptor e)
		{
			_errorsContainer.AddError(e);
		}

		protected override void OnFrameRendered(FrameRenderingData<BitmapSource> data)
		{
			// Moves the player's display position to the timestamp of the frame just drawn and
			// sets TimeGap back to its default, zero, before the base class handles the frame.
			ArchivePlayer.SetDisplayPosition(data.FrameTimestamp);
			ArchivePlayer.TimeGap = default;

			base.OnFrameRendered(data);
		}

		#endregion

		private void ArchivePlayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(ArchivePlayer.IsRequestingAudio):
					IsRequestingAudio = ArchivePlayer.IsRequestingAudio;
					break;
				case nameof(ArchivePlayer.TimeGap):
					var minGapThreshold = ArchivePlayer.IsForwardDirection ? MinGapThresholdForward : MinGapThresholdBackward;
					// IsGap requires the fade option, UseTimeGap and active playback, and the gap
					// size is compared by absolute value. For example, a gap of minus 2 seconds
					// played backward is 2 seconds, which is below the 3 second threshold, so
					// IsGap stays false.
					IsGap = VideoOptions.IsFadeArchiveFrames && UseTimeGap && ArchivePlayer.IsPlaying && ArchivePlayer.TimeGap.Duration().TotalSeconds > minGapThreshold.TotalSeconds;
					break;
				case nameof(ArchivePlayer.Position):
					if (EventsCache != null)
					{
						// Null entries in the cache list are skipped.
						EventsCache.ForEach(x => x?.SetTime(ArchivePlayer.Position));
					}
					break;
			}
		}

		#endregion

		#region VideoCellViewModelBase implementation (override)

		protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case (nameof(PopupExportControlIsOpen)):
					// Closing the popup tears down the export panel and saves its parameters.
					if (!PopupExportControlIsOpen)
					{
						CloseExportPanel();
					}
					break;
				case nameof(DiagnosticMessages):
				// When either value changes, the channel handler moves from the old channel to the
				// new one, and both flags are computed again from the current channel and
				// messages.
				case nameof(Channel):
					var oldChannel = e.OldValue as IServerChannel;
					if (oldChannel != null)
					{
						oldChannel.PropertyChanged -= Channel_PropertyChanged;
					}
					var channel = e.NewValue as IServerChannel;
					if (channel != null)
					{
						channel.PropertyChanged += Channel_PropertyChanged;
					}
					SetCanReadArchive();
					SetHasLimitConnectionError();
					break;
			}
			base.OnPropertyChanged(e);
		}

		/// <summary>
		/// Pauses playback when archive access is lost and resumes it in the earlier direction when
		/// access returns; audio follows CanReadAudioArchive in the same way.
		/// </summary>
		private void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(Channel.CanReadArchive):
					ClearErrorsSource();
					SetCanReadArchive();

					if (ArchivePlayer == null)
					{
						return;
					}
					// For example, if the cell was playing backward and access is lost, Played
					// becomes true and the player pauses; when access returns, IsForwardDirection
					// is false, so PlayBackward is called.
					if (!CanReadArchive)
					{
						Played = ArchivePlayer.IsPlaying;
						ArchivePlayer.Pause();
					}
					else if (Played && !ArchivePlayer.IsPlaying)
					{
						if (ArchivePlayer.IsForwardDirection)
						{
							ArchivePlayer.Play();
						}
						else
						{
							ArchivePlayer.PlayBackward();
						}

						// для актуализации состояния FrameView
						if (WasAudioEnabled && !Channel.CanReadAudioArchive)
						{
							StartAudio();
							StopAudio();
						}
					}
					break;
				case nameof(Channel.CanReadAudioArchive):
					if (Channel == null)
					{
						return;
					}
					if (Channel.CanReadAudioArchive)
					{
						if (WasAudioEnabled)
						{
							StartAudio();
						}
					}
					else
					{
						// Remembers whether audio was on, so the branch above turns it back on
						// when access returns.
						WasAudioEnabled = IsRequestingAudio;
						StopAudio();
					}
					break;
			}
		}

		private void SetHasLimitConnectionError()
		{
			// True only when some message is a PlayerConnectErrorDescriptor whose ConnectionReport
			// is a ConnectionLimitReport.
			HasLimitConnectionError = DiagnosticMessages.Any(x => x is PlayerConnectErrorDescriptor { ConnectionReport: ConnectionLimitReport });
		}

		private void SetCanReadArchive()
		{
			var hasArchivePermissionError = DiagnosticMessages.Any(x => x is ArchivePermissionErrorDescriptor);
			// A null channel gives false, and so does any archive permission error among the
			// diagnostic messages, even when the channel allows reading.
			CanReadArchive = (Channel?.CanReadArchive ?? false) && !hasArchivePermissionError;
		}
		#endregion
	}
}
