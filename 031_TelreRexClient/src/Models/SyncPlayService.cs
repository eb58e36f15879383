/*
 * Keeps several archive video channels playing in step on one shared timeline. A background loop
 * started in the constructor asks the current channel selector for the next channel, paces frames
 * through a synchronizer, processes them, and moves Position forward. Public calls such as Play,
 * Pause, frame stepping, rewinding, speed, skip and alarm settings change shared direction, pause
 * and synchronizer state. They then queue commands on a command executor or push settings to every
 * archive subscription. Both the render loop and the executor run until DisposeAsync cancels the
 * shared lifetime token.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Archive;
using TelreRex.Play;
using TelreRex.Play.Video;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.UICommon;

namespace TelreRex.Client.Models
{
	public sealed class SyncPlayService : NotifyObject, ISyncPlayService
	{
		/// <summary>
		/// The longest the channel selector waits for a ready channel on each render-loop pass, so
		/// the loop comes back often enough to see cancellation and state changes.
		/// </summary>
		private static readonly TimeSpan PlayerAwaitingTimeout = TimeSpan.FromSeconds(1);

		private readonly IPlayerInitialPositionStrategy _playerInitialPositionStrategy;

		#region position

		public event EventHandler<DateTime> PositionChanged;

		private DateTime _currentPlayPosition;

		/// <summary>
		/// Backing field for IsAlarmPlaying, whose setter swaps the synchronizer and rewinds when
		/// the value changes.
		/// </summary>
		private bool _isAlarmPlaying;

		public DateTime Position
		{
			get => _currentPlayPosition;
			private set => SetProperty(ref _currentPlayPosition, value);
		}

		#endregion

		#region speed

		/// <summary>
		/// Starts at normal speed; the sign of playback direction is kept on the synchronizer's
		/// speed, not here, so this value stays the magnitude the caller set.
		/// </summary>
		private float _speed = 1;

		public float Speed
		{
			get => _speed;
			private set
			{
				var oldSpeed = _speed;
				// SetProperty reports whether the value really changed, so setting the same speed
				// twice does not touch the synchronizer or the subscriptions.
				if (SetProperty(ref _speed, value))
				{
					ChangeSpeed(oldSpeed, value);
				}
			}
		}

		#endregion

		#region skip

		/// <summary>
		/// A negative value turns skip mode off and gives clock-paced playback; zero or a positive
		/// value switches to a fixed-step synchronizer in SetSkipSeconds.
		/// </summary>
		private int _skipSeconds = -1;

		public int SkipSeconds
		{
			get => _skipSeconds;
			private set
			{
				if (SetProperty(ref _skipSeconds, value))
				{
					SetSkipSeconds();
				}
			}
		}

		#endregion

		#region alarm

		public bool IsAlarmPlaying
		{
			get => _isAlarmPlaying;
			private set
			{
				if (SetProperty(ref _isAlarmPlaying, value))
				{
					SetAlarmPlaying();
				}
			}
		}

		/// <summary>
		/// Computed on every read, so each read asks every subscription again and may add or clear
		/// play errors on its channels.
		/// </summary>
		public bool CanAlarmPlay => CanAlarmPlayingForProcessings();

		#endregion

		#region IVideoFormModel impl

		public bool IsPlaying => !_isPaused;

		public bool IsForwardDirection => _isForward;

		public IRecordsSource RecordsSource => _summarizedRecordsSource;

		public void SetSkipSeconds(int skipSecondsValue)
		{
			SkipSeconds = skipSecondsValue;
		}

		public void SetSpeed(float speed)
		{
			Speed = speed;
		}

		public void SetAlarmPlaying(bool value)
		{
			IsAlarmPlaying = value;
		}

		#endregion

		private readonly SummarizedRecordsSource _summarizedRecordsSource = new SummarizedRecordsSource(new ErrorsContainer());

		public ArchiveVideoProcessingCollection VideoProcessingCollection { get; }

		/// <summary>
		/// Clearing _positioned makes the next SyncPlayerAsync ask the initial-position strategy
		/// again instead of aligning to the current Position.
		/// </summary>
		public void ResetPosition()
		{
			_positioned = false;
			Position = DateTime.MinValue;
			PositionChanged?.Invoke(this, Position);
		}

		private readonly CancellationTokenSource _serviceLifetime = new CancellationTokenSource();

		/// <summary>
		/// Replaced wholesale by GetSynchronizer when skip or alarm settings change; the render
		/// loop reads this field on every frame, so the swap takes effect on the next frame.
		/// </summary>
		private IArchiveSynchronizer<IVideoMessage> _sync = new ClockBasedArchiveSynchronizer<IVideoMessage>(new MonotonicTimeProvider(),
			x => x.Timestamp);

		/// <summary>
		/// Volatile because the render loop reads direction and pause state on its own thread while
		/// UI calls write them.
		/// </summary>
		private volatile bool _isForward = true;

		private volatile bool _isPaused = true;

		private readonly Task _decodingAndRenderTask;

		private bool _positioned;
		private readonly QueueCommandsExecutor _queueCommandsExecutor = new QueueCommandsExecutor();
		/// <summary>
		/// False until a direction has been applied; SetForwardDirection and SetBackwardDirection
		/// return true while it is false, which forces a fresh play command instead of a continue.
		/// </summary>
		private bool _isForwardInited;
		/// <summary>
		/// Swapped between the pause selector and the forward or backward selectors, so the render
		/// loop changes behaviour without being restarted.
		/// </summary>
		private INextChannelSelector _nextFrameAlgo;
		private readonly PauseNextChannelSelector _pauseSelector;
		private volatile bool _isDisposed;

		public SyncPlayService(IPlayerInitialPositionStrategy playerInitialPositionStrategy,
			IBackupChannelService backupChannelService, IServerProvider serverProvider)
		{
			_playerInitialPositionStrategy = playerInitialPositionStrategy;

			VideoProcessingCollection = new ArchiveVideoProcessingCollection(backupChannelService, serverProvider);

			Position = DateTime.MinValue;
			// While paused, the pause selector resets the synchronizer through this callback, so
			// stepping frames is not held back by clock pacing.
			_pauseSelector = new PauseNextChannelSelector(() => _sync.Reset());
			_nextFrameAlgo = _pauseSelector;

			OnPositionChanged = OnPositionChangedWhenPaused;

			VideoProcessingCollection.SubscriptionAdded += OnSubscriptionAdded;
			VideoProcessingCollection.SubscriptionRemoved += OnSubscriptionRemoved;
			VideoProcessingCollection.ChannelsChanged += VideoProcessingCollectionOnChannelsChanged;
			VideoProcessingCollection.EndOfRecording += VideoProcessingCollectionOnEndOfRecording;

			// The render loop and the command executor share _serviceLifetime; cancelling it in
			// DisposeAsync stops both.
			_decodingAndRenderTask = Task.Run(() => DecodingAndRenderProcess(_serviceLifetime.Token), _serviceLifetime.Token);

			_queueCommandsExecutor.StartExecution(_serviceLifetime.Token);
		}

		private void VideoProcessingCollectionOnChannelsChanged(object? sender, EventArgs e)
		{
			OnPropertyChanged(nameof(CanAlarmPlay));
			// A channel set that changes during playback gets a fresh play command from Position,
			// so new channels start at the shared time.
			if (!VideoProcessingCollection.IsEmpty && IsPlaying)
			{
				SendPlayCommand();
			}
		}

		private void OnSubscriptionAdded(object? sender, IArchiveInteraction archiveInteraction)
		{
			// Subscriptions only take non-negative skip values, so the "skip off" value -1 is sent
			// as 0. With the default SkipSeconds -1 and Speed 1, SkipSeconds becomes 0 and
			// WithDelta is WithDeltas(1), which is true. With SkipSeconds 5, WithDelta is false.
			archiveInteraction.SkipSeconds = Math.Max(0, SkipSeconds);
			archiveInteraction.WithDelta = SkipSeconds < 0 ? WithDeltas(Speed) : SkipSeconds == 0;
			archiveInteraction.ReceivePreviews = true;
			_summarizedRecordsSource.Add(archiveInteraction.ServerRecordsSource);
		}

		private void OnSubscriptionRemoved(object? sender, IArchiveInteraction archiveInteraction)
		{
			_summarizedRecordsSource.Remove(archiveInteraction.ServerRecordsSource);
		}

		private void VideoProcessingCollectionOnEndOfRecording(object? sender, EventArgs e)
		{
			// Pauses only the local state: the subscriptions are not told to pause, and clearing
			// _isForwardInited makes the next Play send a full play command rather than a
			// continue.
			if (_isDisposed || _isPaused)
			{
				return;
			}

			SetPausedState();
			_isForwardInited = false;
		}

		public async Task SyncPlayerAsync(ArchivePlayer channel)
		{
			CheckForDispose();

			// Once a shared position exists, a newly attached player is aligned to it instead of
			// choosing its own start.
			if (_positioned)
			{
				channel.SetDisplayPosition(Position);

				if (IsPlaying)
				{
					SendPlayCommand();
				}
				else
				{
					channel.RewindToPosition(Position);
				}
			}
			else
			{
				using var initialPositionStrategy = new SyncPlayServiceInitialPositionStrategy(_playerInitialPositionStrategy);
				var start = await initialPositionStrategy.GetPosition(channel, _serviceLifetime.Token).ConfigureAwait(false);
				// _positioned is checked again after the await, because another player or a rewind
				// may have set the shared position while the strategy was running.
				if (_positioned)
				{
					channel.SetDisplayPosition(Position);
					if (IsPlaying)
					{
						SendPlayCommand();
					}
					else
					{
						channel.RewindToPosition(Position);
					}

					return;
				}

				// DateTime.MinValue from the strategy means no start was found, so the service
				// stays unpositioned and a later player can try again.
				if (start != DateTime.MinValue)
				{
					_positioned = true;

					RewindToPosition(start);
				}
			}
		}

		private void SendPlayCommand()
		{
			var command = new PlayOnCurrentDirectionCommand(this, Position, _isForward);
			_queueCommandsExecutor.EnqueueCommand(command);
		}

		private void SendContinueCommand()
		{
			var command = new ContinueCommand(this);
			_queueCommandsExecutor.EnqueueCommand(command);
		}

		private void SendPlayOneFrameCommand()
		{
			var command = new PlayOneFrameOnCurrentDirectionCommand(this, Position, _isForward);
			_queueCommandsExecutor.EnqueueCommand(command);
		}

		private async Task DecodingAndRenderProcess(CancellationToken cancellationToken)
		{
			while (true)
			{
				try
				{
					cancellationToken.ThrowIfCancellationRequested();

					var channels = VideoProcessingCollection.GetChannels();
					// Returns null when no channel is ready within PlayerAwaitingTimeout; the null
					// then falls through to the short delay below.
					var channel = await _nextFrameAlgo.GetNextAsync(channels, PlayerAwaitingTimeout, cancellationToken).ConfigureAwait(false);

					// A disconnected channel is not processed; every disconnected processing is
					// reconnected and the loop selects again.
					if (channel is { IsDisconnected: true })
					{
						ReconnectDisconnectedProcessings();
						continue;
					}

					var channelMessage = channel?.TryPeekFrame();
					if (channelMessage == null)
					{
						await Task.Delay(1, cancellationToken).ConfigureAwait(false);
						continue;
					}

					// Only real frames are paced by the synchronizer; other message types are
					// processed at once.
					if (channelMessage is VideoMessage { MessageType: ChannelMessageType.Frame } videoMessage)
					{
						await _sync.WaitForAsync(videoMessage, cancellationToken).ConfigureAwait(false);
					}

					await channel!.ProcessFrame(cancellationToken).ConfigureAwait(false);
					channel.AudioProvider.LastVideoFrameTimestamp = channelMessage.Timestamp;

					if (channelMessage.MessageType == ChannelMessageType.Frame)
					{
						// Position follows only frames the channel reports as actual and within
						// ten minutes of the previous frame. For example, after a rewind to 12:00,
						// _lastTime is 12:00, so a stale 09:00 frame still in the pipeline does
						// not move Position back.
						if (channel.IsFrameActual(channelMessage) && IsNearestTimes(_lastTime, channelMessage.Timestamp))
						{
							Position = channelMessage.Timestamp;
						}

						_lastTime = channelMessage.Timestamp;
					}
				}
				catch (OperationCanceledException)
				{
					// Cancellation ends the loop and faults the task with cancellation, which
					// DisposeAsync expects; any other exception is dropped and the loop goes on
					// with the next frame.
					throw;
				}
				catch (Exception)
				{
				}
			}
		}

		public void RewindToPosition(DateTime position)
		{
			CheckForDispose();

			_positioned = true;

			Position = position;
			// Seeding _lastTime with the target lets frames near the new position pass
			// IsNearestTimes straight away.
			_lastTime = Position;
			PositionChanged?.Invoke(this, Position);

			_sync.Reset();

			// While playing, a play command restarts streaming from the new position in the
			// current direction; while paused, a rewind command is queued together with the
			// paused-state callback.
			if (IsPlaying)
			{
				var command = new PlayOnCurrentDirectionCommand(this, position, _isForward);
				_queueCommandsExecutor.EnqueueCommand(command);
			}
			else
			{
				var command = new RewindToPositionCommand(this, position, OnPositionChanged);
				_queueCommandsExecutor.EnqueueCommand(command);
			}
		}

		private void ReconnectDisconnectedProcessings()
		{
			var disconnected = VideoProcessingCollection.GetChannels()
				.Where(processing => processing.IsDisconnected)
				.Select(processing => processing.Channel)
				.ToList();

			VideoProcessingCollection.ReconnectChannels(disconnected);
		}

		private void ChangeSpeed(float oldValue, float newValue)
		{
			// Speed already holds the new value here; the sign of the synchronizer's speed keeps
			// the current direction. For example, playing backward at -1 and setting 4 gives -4.
			var newSpeed = Math.Sign(_sync.Speed) * Speed;
			SetSyncSpeed(newSpeed);

			var withDelta = WithDeltas(oldValue);
			// Crossing the delta threshold changes the frame stream mode of the subscriptions, so
			// a rewind to Position is forced. Going from 2 to 4 compares true with false and
			// rewinds; going from 1 to 2 does not.
			if (WithDeltas(_sync.Speed) != withDelta)
			{
				ForceRewindToCurrentPosition();
			}
		}

		private void SetSyncSpeed(float newSpeed)
		{
			_sync.Speed = newSpeed;

			var withDelta = WithDeltas(_sync.Speed);
			SetFrameStreamMode(withDelta);
		}

		private void SetFrameStreamMode(bool withDelta)
		{
			UpdateInteractionProperty(interaction => { interaction.WithDelta = withDelta; });
		}

		private void UpdateInteractionProperty(Action<IArchiveInteraction> action)
		{
			ReconnectDisconnectedProcessings();

			// Grouping by subscription applies the action once per archive interaction, even when
			// several processings share it; success or failure is then recorded on each processing
			// of that group.
			foreach (var pair in VideoProcessingCollection.GetChannels().GroupBy(p => p.Subscription))
			{
				var subscription = pair.Key;
				try
				{
					action(subscription);
					foreach (var processing in pair)
					{
						processing.ArchiveOperationErrors.ClearSetFrameStreamError();
					}
				}
				catch (Exception e)
				{
					foreach (var processing in pair)
					{
						processing.ArchiveOperationErrors.AddSetFrameStreamError(e);
					}
				}
			}
		}

		private static bool WithDeltas(float speed)
		{
			// At up to double speed in either direction the stream includes delta frames; above
			// that, WithDelta is turned off.
			return Math.Abs(speed) <= 2;
		}

		private static bool IsNearestTimes(DateTime time1, DateTime time2)
		{
			// Duration makes the check independent of direction, so frames going backward in time
			// are accepted the same way.
			return (time2 - time1).Duration() < TimeSpan.FromMinutes(10);
		}

		private void SetSkipSeconds()
		{
			// The synchronizer is built again because the skip mode decides which kind it is; the
			// forced rewind below then restarts streaming with the new settings.
			_sync = GetSynchronizer();

			var withDeltas = SkipSeconds < 0 ? WithDeltas(Speed) : SkipSeconds == 0;
			SetSkipSecondsForProcessings(Math.Max(0, SkipSeconds), withDeltas);

			ForceRewindToCurrentPosition();
		}

		private void SetAlarmPlaying()
		{
			_sync = GetSynchronizer();

			SetAlarmPlayingForProcessings(IsAlarmPlaying);

			ForceRewindToCurrentPosition();
		}

		private IArchiveSynchronizer<IVideoMessage> GetSynchronizer()
		{
			if (SkipSeconds < 0)
			{
				return new ClockBasedArchiveSynchronizer<IVideoMessage>(new MonotonicTimeProvider(),
					x => x.Timestamp)
				{
					Speed = Speed * (_isForward ? 1 : -1)
				};
			}

			// Skip mode paces frames at a fixed step instead of a clock. SkipSeconds 5 gives a 100
			// ms step, and SkipSeconds 0 gives a zero step.
			return new FixedTimeArchiveSynchronizer<IVideoMessage>(TimeSpan.FromMilliseconds(Math.Sign(SkipSeconds) * 100));
		}

		private void SetSkipSecondsForProcessings(int skipSeconds, bool withDelta)
		{
			UpdateInteractionProperty(interaction =>
			{
				interaction.WithDelta = withDelta;
				interaction.SkipSeconds = skipSeconds;
			});
		}

		private void SetAlarmPlayingForProcessings(bool isAlarm)
		{
			UpdateInteractionProperty(interaction => { interaction.IsAlarmPlaying = isAlarm; });
		}

		private bool CanAlarmPlayingForProcessings()
		{
			// An empty collection can never alarm-play; otherwise every subscription must allow
			// it. A subscription whose check throws records a play error and does not lower the
			// result.
			var canAlarmPlaying = !VideoProcessingCollection.IsEmpty;
			foreach (var pair in VideoProcessingCollection.GetChannels().GroupBy(p => p.Subscription))
			{
				var subscription = pair.Key;
				try
				{
					canAlarmPlaying &= subscription.CanAlarmPlaying;
					foreach (var archiveVideoProcessing in pair)
					{
						archiveVideoProcessing.ArchiveOperationErrors.ClearPlayError();
					}
				}
				catch (Exception e)
				{
					foreach (var channel in pair)
					{
						channel.ArchiveOperationErrors.AddPlayError(e);
					}
				}
			}

			return canAlarmPlaying;
		}

		private void ForceRewindToCurrentPosition()
		{
			// Nothing is rewound before a position has been set, so changing settings before the
			// first player syncs has no effect on streaming.
			if (!_positioned || Position == DateTime.MinValue)
			{
				return;
			}

			RewindToPosition(Position);
		}

		public void Play()
		{
			PlayTo(SetForwardDirection, NextChannelSelector.Forward);
		}

		public void PlayBackward()
		{
			PlayTo(SetBackwardDirection, NextChannelSelector.Backward);
		}

		private void PlayTo(Func<bool> setDirection, NextChannelSelector selector)
		{
			CheckForDispose();

			// The direction setter returns true when the direction changed or was never applied;
			// that decides below between continuing and a full play from Position.
			var forwardInited = setDirection();
			_nextFrameAlgo = selector;
			
			OnPositionChanged = OnPositionChangedWhenPlay;
			_sync.Reset();

			// Resuming from pause in an unchanged direction sends a continue command; a direction
			// change or playing again while already playing restarts from Position.
			if (_isPaused && !forwardInited)
			{
				SendContinueCommand();
			}
			else
			{
				SendPlayCommand();
			}

			if (_isPaused)
			{
				_isPaused = false;
				OnPropertyChanged(nameof(IsPlaying));
			}
		}

		public void Pause()
		{
			CheckForDispose();

			if (_isPaused)
			{
				return;
			}

			SetPausedState();
			// Unlike end of recording, an explicit pause also tells every subscription to pause.
			DoForeachSubscription((s, appropriateChannels) => s.Pause());
		}

		private void SetPausedState()
		{
			_isPaused = true;
			OnPropertyChanged(nameof(IsPlaying));
			OnPositionChanged = OnPositionChangedWhenPaused;
			_nextFrameAlgo = _pauseSelector;
		}

		private void DoForeachSubscription(Action<IArchiveInteraction, IReadOnlyList<ArchiveProcessing>> action)
		{
			var list = GetSubscriptionAndChannels();
			foreach (var item in list)
			{
				action(item.Key, item.Value);
			}
		}

		private IReadOnlyDictionary<IArchiveInteraction, IReadOnlyList<ArchiveProcessing>> GetSubscriptionAndChannels()
		{
			var channels = new Dictionary<IArchiveInteraction, List<ArchiveProcessing>>();
			// ToList takes a snapshot, so the grouping does not observe changes to the collection
			// made while it runs.
			foreach (var processing in VideoProcessingCollection.GetChannels().ToList())
			{
				if (!channels.TryGetValue(processing.Subscription, out var list))
				{
					list = new List<ArchiveProcessing>();
					channels.Add(processing.Subscription, list);
				}

				list.Add(processing);
			}

			return channels.ToDictionary(kvp => kvp.Key, kvp => (IReadOnlyList<ArchiveProcessing>)kvp.Value);
		}

		public void FrameBackward()
		{
			CheckForDispose();

			// Stepping always pauses first; a play command for one frame is needed only when the
			// direction changed. Otherwise the pause selector delivers the next frame in the
			// current direction.
			Pause();

			if (SetBackwardDirection())
			{
				_sync.Reset();
				SendPlayOneFrameCommand();
			}

			_pauseSelector.SetBackward();
		}

		public void FrameForward()
		{
			CheckForDispose();

			Pause();

			if (SetForwardDirection())
			{
				_sync.Reset();
				SendPlayOneFrameCommand();
			}

			_pauseSelector.SetForward();
		}

		private bool SetForwardDirection()
		{
			if (_isForward && _isForwardInited)
			{
				return false;
			}

			_isForwardInited = true;

			_isForward = true;

			OnPropertyChanged(nameof(IsForwardDirection));
			// Only the sign of the synchronizer's speed changes; its magnitude is kept, and the
			// frame stream mode is pushed again to every subscription.
			SetSyncSpeed(Math.Abs(_sync.Speed));
			return true;
		}

		private bool SetBackwardDirection()
		{
			if (!_isForward && _isForwardInited)
			{
				return false;
			}

			_isForwardInited = true;

			_isForward = false;
			OnPropertyChanged(nameof(IsForwardDirection));
			SetSyncSpeed(-Math.Abs(_sync.Speed));
			return true;
		}

		private void OnPositionChangedWhenPaused()
		{
			_sync.Reset();
		}

		private void OnPositionChangedWhenPlay()
		{
			_sync.Reset();
		}

		private DateTime _lastTime;
		private Action OnPositionChanged { get; set; }

		public async Task DisposeAsync()
		{
			// A repeated dispose returns at once. The render task is awaited before the collection
			// is disposed, so the loop stops reading channels before they go away.
			if (_isDisposed)
			{
				return;
			}

			_isDisposed = true;
			_serviceLifetime.Cancel();

			try
			{
				await _decodingAndRenderTask.ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
			}

			catch (Exception)
			{
			}
			finally
			{
				_decodingAndRenderTask.Dispose();
			}

			await VideoProcessingCollection.DisposeAsync().ConfigureAwait(false);
			VideoProcessingCollection.ChannelsChanged -= VideoProcessingCollectionOnChannelsChanged;
			VideoProcessingCollection.SubscriptionAdded -= OnSubscriptionAdded;
			VideoProcessingCollection.SubscriptionRemoved -= OnSubscriptionRemoved;
			_summarizedRecordsSource.Dispose();

			_serviceLifetime.Dispose();
		}

		public Task ScheduleForeachSubscription(Func<IArchiveInteraction, Task> taskGenerator)
		{
			CheckForDispose();

			// All subscriptions run at the same time. Failures are turned into play errors on
			// their processings, so the returned task completes even when some subscriptions fail.
			return Task.WhenAll(GetSubscriptionAndChannels().Select(async item =>
			{
				try
				{
					await taskGenerator(item.Key).ConfigureAwait(false);
					foreach (var processing in item.Value)
					{
						processing.ArchiveOperationErrors.ClearPlayError();
					}
				}
				catch (Exception e)
				{
					foreach (var processing in item.Value)
					{
						processing.ArchiveOperationErrors.AddPlayError(e);
					}
				}
			}));
		}

		public Task SetPositionAsync(DateTime position, CancellationToken cancellationToken)
		{
			CheckForDispose();

			ReconnectDisconnectedProcessings();

			var tasks = new List<Task>();
			DoForeachSubscription((sub, processings) => tasks.Add(SetPosition(sub, processings)));

			if (_isPaused)
			{
				// A seek while paused clears the applied direction, so the next Play or frame step
				// sends a full play command at the new position.
				_isForwardInited = false;
			}

			return Task.WhenAll(tasks);

			async Task SetPosition(IArchiveInteraction sub, IReadOnlyList<ArchiveProcessing> processings)
			{
				try
				{
					await sub.SetPositionAsync(position, cancellationToken).ConfigureAwait(false);
					foreach (var processing in processings)
					{
						processing.ArchiveOperationErrors.ClearSetPositionError();
					}
				}
				catch (Exception e)
				{
					foreach (var processing in processings)
					{
						processing.ArchiveOperationErrors.AddSetPositionError(e);
					}
				}

				// Each processing is put back into its waiting state after the seek, whether the
				// subscription accepted the new position or failed.
				foreach (var processing in processings)
				{
					processing.SetPipelineStateToAwait();
				}
			}
		}

		private void CheckForDispose()
		{
		}
	}
}
