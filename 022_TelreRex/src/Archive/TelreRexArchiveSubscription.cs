/*
 * Drives an archive playback session over a player connection. Requested PlaybackSettings become
 * ordered batches of player commands, and incoming server messages become media packets, position
 * updates, record lists and events. Settings changes, day and day-list queries and internal
 * rewinds all run one at a time through the _applyingSettings queue, so each batch is built
 * against the _playbackSettings left by the one before it. A stop in a batch holds back the rest
 * of the batch until the stop awaiter reports the server's signal. For previews, a short window
 * around the target position is played, its packets go to NewPreviewMedia, and then the real
 * filter is restored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex.Archive
{
	public class TelreRexArchiveSubscription : ConnectionBase
	{
		/// <summary>
		/// Width of the preview window. AcquirePreviewIntervalSec is a const, so it can be used
		/// here even though it is declared further down.
		/// </summary>
		private static readonly TimeSpan AcquirePreviewInterval = TimeSpan.FromSeconds(AcquirePreviewIntervalSec);

		/// <summary>
		/// Inclusive bounds of the current preview window, set when preview acquisition starts.
		/// RaiseNewMedia forwards preview packets only when their timestamp falls inside it.
		/// </summary>
		private Tuple<DateTime, DateTime> _previewInterval;

		/// <summary>
		/// Suspended by Pause and enabled by Continue. While it is suspended, confirmable messages
		/// do not trigger RequestMore, so in Video confirmation mode no further frames are asked
		/// for.
		/// </summary>
		[NotNull]
		private readonly Suspendable _ack = new Suspendable();

		/// <summary>
		/// Built with RequestStop as its callback. OnPosition reports position resets to it, and it
		/// is closed on any disconnect.
		/// </summary>
		[NotNull]
		private readonly SignalAwaiter _stopAwaiter;

		[NotNull]
		private readonly object _syncRoot = new();

		/// <summary>
		/// Changed by server file signals and by day and time replies, and read through Records;
		/// every access goes through _syncRoot.
		/// </summary>
		[NotNull]
		private readonly RecordsMap _records;

		[NotNull]
		private readonly IDeblocker _deblocker = ArchiveDeblocker.CreateNew();

		[NotNull]
		private readonly LogEntriesConverter _logEntriesConverter;

		[NotNull]
		private readonly UserMessageConverter _userMessageConverter;

		/// <summary>
		/// Serialises every operation that reads or replaces _playbackSettings, so batches never
		/// interleave.
		/// </summary>
		[NotNull]
		private readonly TaskQueue _applyingSettings = new();

		/// <summary>
		/// Settings that were last applied on the server side. They are replaced only inside the
		/// onStop callbacks passed to SendRequests, except that HandleDaySwitch sets Direction to
		/// Stop directly.
		/// </summary>
		[NotNull]
		private PlaybackSettings _playbackSettings;

		private DateTime _currentPosition;

		private bool _isStopped;

		private bool _isPaused;

		private bool _isAcquiringPreviews;

		/// <summary>
		/// Left at its default value when the two-argument constructor is used.
		/// </summary>
		private readonly TelreRexArchiveConfirmationMode _confirmationMode;

		private readonly bool _setIsStoppedFlagOnlyIfEndIsReached;

		/// <summary>
		/// FIFO that pairs each times-list request with the date and filter it was sent for. Each
		/// ArchiveTimesMessage dequeues one entry, so replies are matched to requests purely by
		/// order.
		/// </summary>
		private readonly ConcurrentQueue<Tuple<DateTime, StorageFilter>> _acquireDayInfos = new();

		/// <summary>
		/// Filter of the last day-list request. AcquireDays uses it to skip repeated requests, and
		/// it is passed along with each days reply.
		/// </summary>
		private StorageFilter _acquireDaysFilter = default;

		private const int AcquirePreviewIntervalSec = 10;

		/// <summary>
		/// Set while SendRequests waits for a stop, which turns Pause into a no-op so frames keep
		/// flowing until the stop signal arrives.
		/// </summary>
		private bool _suspendPause = false;

		/// <summary>
		/// The adjusted and original timestamps of the last log-type packet, used by
		/// FixTimeAndRaiseNewMedia to keep equal timestamps apart.
		/// </summary>
		private DateTime? _previousLogMessageTime = null;

		private DateTime? _previousLogMessageOriginalTime = null;

		public event EventHandler<MediaPacket> NewPreviewMedia;

		[NotNull]
		[PublicAPI]
		public IArchiveRecords Records
		{
			get
			{
				// The lock covers only fetching the reference; callers use the map outside of it.
				lock (_syncRoot)
					return _records;
			}
		}

		[NotNull]
		[PublicAPI]
		public TelreRexArchive Archive { get; }

		/// <summary>
		/// Gets/sets a value indicating whether the rewind command performed or the play command with stop direction performed.
		/// </summary>
		[PublicAPI]
		public bool IsStopped
		{
			get => _isStopped;
			private set => SetProperty(ref _isStopped, value);
		}

		[PublicAPI]
		public bool IsPaused
		{
			get => _isPaused;
			private set => SetProperty(ref _isPaused, value);
		}

		[PublicAPI]
		public bool IsAcquiringPreviews
		{
			get => _isAcquiringPreviews;
			private set => SetProperty(ref _isAcquiringPreviews, value);
		}

		/// <summary>
		/// Gets the latest reported position in the current archive placement. (In other words, the position where the play head is right now.)
		/// Note. The returned time is in UTC, not in the local or server time zone.
		/// </summary>
		[PublicAPI]
		public DateTime CurrentPosition
		{
			get => _currentPosition;
			private set => SetProperty(ref _currentPosition, value);
		}

		/// <summary>
		/// Indicates, that rewinding to a position after the last index was requested.
		/// </summary>
		[PublicAPI]
		public event EventHandler EndOfRecording;

		/// <summary>
		/// Indicates, that rewinding on a day with records was requested, but no disk is currently available.
		/// </summary>
		[PublicAPI]
		public event EventHandler NoDisks;

		/// <summary>
		/// Indicates that no more connections can be established because the server have reached the limit.
		/// </summary>
		[PublicAPI]
		public event EventHandler ConnectionsLimit;

		private bool IsExport { get; }

		[PublicAPI]
		public TelreRexArchiveSubscription([NotNull] TelreRexArchive archive, bool isExport)
		{
			Archive = archive ?? throw new ArgumentNullException(nameof(archive));
			_stopAwaiter = new SignalAwaiter(RequestStop);
			// The filter lambda reads _playbackSettings only when it is called, so it does not
			// matter that the field is assigned on the next line.
			_records = new RecordsMap(AcquireDay, AcquireDays, () =>
			{
				return _playbackSettings.CreateFilter();
			}, HasCameraPlayPermissions, HasLogPlayPermissions);
			_playbackSettings = this.CreatePlaybackSettings();
			_logEntriesConverter = new LogEntriesConverter(archive.Server.Version);
			_userMessageConverter = new UserMessageConverter();
			// A new subscription counts as stopped until media or a non-reset position arrives.
			_isStopped = true;
			IsExport = isExport;
		}

		[PublicAPI]
		public TelreRexArchiveSubscription([NotNull] TelreRexArchive archive, TelreRexArchiveSettings settings, bool isExport)
			: this(archive, isExport)
		{
			// These two fields are set only here; the other constructor leaves them false and the
			// enum default.
			_confirmationMode = settings.ConfirmationMode;
			_setIsStoppedFlagOnlyIfEndIsReached = settings.SetIsStoppedFlagOnlyIfEndIsReached;
		}

		/// <summary>
		/// Stop callback handed to the stop awaiter.
		/// </summary>
		private void RequestStop()
		{
			SendRequest(new SetStopDirectionCommand());
		}

		[NotNull]
		private Task AcquireDay(DateTime day, int channelID, CancellationToken cancellationToken)
		{
			// The date and the current filter are queued before the request is sent, so the reply
			// handler can tell which day and filter the returned records belong to.
			return _applyingSettings.Enqueue(() =>
			{
				_acquireDayInfos.Enqueue(Tuple.Create(day.Date, _playbackSettings.CreateFilter()));
				return SendRequests(Enumerable.Repeat(new GetArchiveTimesListCommand(day), 1), () => { });
			}, cancellationToken);
		}

		private GetArchiveDaysListCommand GetAcquireDaysCommand()
		{
			return new GetArchiveDaysListCommand();
		}

		[NotNull]
		private Task AcquireDays(int channelID, CancellationToken cancellationToken)
		{
			return _applyingSettings.Enqueue(() =>
			{
				var newFilter = _playbackSettings.CreateFilter();
				// If the current filter overlaps the one already used for a day-list request, no
				// new request is sent.
				bool hasBeenAlreadyScheduled = RecordsExtensions.IsOverlapped(_acquireDaysFilter, newFilter);
				if (hasBeenAlreadyScheduled)
					return TaskExt.CompletedTask;
				_acquireDaysFilter = newFilter;
				return SendRequests(Enumerable.Repeat(new GetArchiveDaysListCommand(), 1), () => { });
			}, cancellationToken);
		}

		/// <summary>
		/// Only checks that the channel exists in the settings, by indexing with a discard; calls
		/// are dropped unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void CheckCamInFilter(int channelID)
		{
			if (channelID == -1)
			{
				//Filter channel must not be set, because there can be records from different
				//channels in the archive and server does not support such a filter.
				//Thus we have to do the filtering by ourselves.
				return;
			}
			_ = _playbackSettings.Channels[channelID];
		}

		internal override ITransport CreateTransport()
		{
			return Archive.Server.CreatePlayerConnection();
		}

		internal override NetworkCredential GetCredential()
		{
			return Archive.Server.GetCredential();
		}

		[PublicAPI]
		public override async Task ConnectAsync(CancellationToken cancellationToken)
		{
			// Server events are hooked before connecting, and Close unhooks them.
			Archive.Server.Disconnected += Server_Disconnected;
			Archive.Server.NewServerMessage += Server_NewMessage;
			await base.ConnectAsync(cancellationToken).ConfigureAwait(false);
			// After connecting, the filter is sent unconditionally rather than through
			// ApplySettingsIfNeeded.
			await ApplySettingsForcedAsync(_playbackSettings).ConfigureAwait(false);
			PreventConnectionLoss();
		}

		private void PreventConnectionLoss()
		{
			// Keep-alive is started only when the negotiated protocol version is above 0.
			if (ProtocolVersion > 0)
				DoKeepAlive();
		}

		protected override void Close(CloseReason reason, Exception exception)
		{
			Archive.Server.Disconnected -= Server_Disconnected;
			Archive.Server.NewServerMessage -= Server_NewMessage;
			base.Close(reason, exception);
		}

		private void Server_Disconnected(object sender, DisconnectedEventArgs e)
		{
			// The stop awaiter is closed before the connection itself is closed.
			_stopAwaiter.Close();
			Close();
		}

		private void Server_NewMessage(object sender, TelreRexMessage msg)
		{
			switch (msg)
			{
				case AddFileSignal signal:
					HandleAddFileSignal(signal);
					break;

				case RemoveFileSignal signal:
					HandleRemoveFileSignal(signal);
					break;
			}
		}

		/// <summary>
		/// Applies settings from the current object state.
		/// </summary>
		[PublicAPI]
		public Task ApplyPlaybackSettingsAsync([NotNull] PlaybackSettings playbackSettings, CancellationToken cancellationToken)
		{
			if (playbackSettings == null)
				throw new ArgumentNullException(nameof(playbackSettings));
			// Only settings whose Subscription is this object are accepted.
			if (!ReferenceEquals(playbackSettings.Subscription, this))
				throw new InvalidOperationException("Settings were created by another subscription!");
			return _applyingSettings.Enqueue(async () =>
			{
				var requests = ApplySettingsIfNeeded(playbackSettings);
				// When the server version lacks the jump-play bug, previews are wanted, the batch
				// rewinds and there is video, previews are fetched first. The requests are then
				// rebuilt against the state the preview run left in _playbackSettings (the new
				// settings with direction Stop).
				if (!TelreRexServerFeatures.Bugs.PlayerJumpPlay(Archive.Server.Version)
					&& playbackSettings.ReceivePreviews
					&& requests.HasRewindCommand()
					&& playbackSettings.HasVideoToPlay)
				{
					playbackSettings.SequenceID++;
					await AcquirePreviews(playbackSettings).ConfigureAwait(false);
					requests = ApplySettingsIfNeeded(playbackSettings);
				}
				else if (requests.HasStopCommand())
					playbackSettings.SequenceID++;
				// The copy is installed as _playbackSettings only when SendRequests invokes
				// onStop, not before the batch is sent.
				var settingsCopy = playbackSettings.Copy();
				await SendRequests(requests, () => _playbackSettings = settingsCopy).ConfigureAwait(false);
			}, cancellationToken);
		}

		/// <summary>
		/// Sends the preview filter with a forward jump, then waits for the server's stop signal
		/// without sending a stop. For double-jump servers it jumps once more and waits again, then
		/// restores the real filter. Setting IsAcquiringPreviews inside onStop diverts later
		/// packets to the preview path until the flag is cleared at the end.
		/// </summary>
		private async Task AcquirePreviews([NotNull] PlaybackSettings playbackSettings)
		{
			GetAcquirePreviewCommands(playbackSettings, out var setFilter_rewind_jumpPlay, out var jumpPlay2, out var restoreFilter, out var previewInterval);
			var settingsCopy = playbackSettings.Copy();
			await SendRequests(setFilter_rewind_jumpPlay, () =>
			{
				settingsCopy.Direction = ArchivePlayDirection.Stop;
				_playbackSettings = settingsCopy;
				_previewInterval = previewInterval;
				IsAcquiringPreviews = true;
			}).ConfigureAwait(false);
			await _stopAwaiter.AwaitNextSignalWithoutSendingStop().ConfigureAwait(false);
			if (jumpPlay2 != null)
			{
				await SendRequests(jumpPlay2, () => { }).ConfigureAwait(false);
				await _stopAwaiter.AwaitNextSignalWithoutSendingStop().ConfigureAwait(false);
			}
			await SendRequests(restoreFilter, () => { }).ConfigureAwait(false);
			IsAcquiringPreviews = false;
		}

		private void GetAcquirePreviewCommands([NotNull] PlaybackSettings playbackSettings, out PlayerRequests setFilter_rewind_jumpPlay, out PlayerRequests jumpPlay2,
			out PlayerRequests restoreFilter, out Tuple<DateTime, DateTime> previewInterval)
		{
			setFilter_rewind_jumpPlay = new PlayerRequests();
			// A stop is added only if the applied direction is not already Stop.
			if (_playbackSettings.Direction != ArchivePlayDirection.Stop)
				setFilter_rewind_jumpPlay.TryAddStop();
			DateTime from, to;
			var position = playbackSettings.Position;
			// Drops the milliseconds. Example: a position of 12:00:05.750 becomes 12:00:05.
			position = position.Subtract(TimeSpan.FromMilliseconds(position.Millisecond));
			// With the double-jump bug the window spans both sides of the position: for 12:00:05
			// it is 11:59:55 to 12:00:15, and two forward jumps are needed. Otherwise the window
			// is 12:00:05 to 12:00:15 and one jump is made.
			if (TelreRexServerFeatures.Bugs.PlayerDoubleJumpPlay(Archive.Server.Version))
			{
				from = position.Subtract(AcquirePreviewInterval);
				to = position.Add(AcquirePreviewInterval);
				previewInterval = Tuple.Create(from, to);
				setFilter_rewind_jumpPlay.AddRequest(SetArchiveFilterCommand.CreateForPreview(playbackSettings, from, AcquirePreviewIntervalSec, Archive.Server.Version));
				setFilter_rewind_jumpPlay.AddDirectionRequest(PlayDirection.ForwardJump);
				jumpPlay2 = new PlayerRequests();
				jumpPlay2.AddDirectionRequest(PlayDirection.ForwardJump);
			}
			else
			{
				from = position;
				to = position.Add(AcquirePreviewInterval);
				previewInterval = Tuple.Create(from, to);
				setFilter_rewind_jumpPlay.AddRequest(SetArchiveFilterCommand.CreateForPreview(playbackSettings, from, AcquirePreviewIntervalSec, Archive.Server.Version));
				setFilter_rewind_jumpPlay.AddDirectionRequest(PlayDirection.ForwardJump);
				jumpPlay2 = null;
			}
			// The restore batch rebuilds the normal filter from the requested settings, plus the
			// time-gaps filter for export.
			restoreFilter = new PlayerRequests();
			restoreFilter.AddRequest(BuildFilterCommand(playbackSettings));
			if (IsExport)
			{
				restoreFilter.AddRequest(BuildChannelsTimeGapsFilterCommand(playbackSettings));
			}
		}

		/// <summary>
		/// The export command is returned as a SetArchiveFilterCommand, so SendRequests treats both
		/// kinds alike when updating the position.
		/// </summary>
		private SetArchiveFilterCommand BuildFilterCommand(PlaybackSettings playbackSettings)
		{
			if (!IsExport)
				return new SetArchiveFilterCommand(playbackSettings, Archive.Server.Version);

			return new SetExportArchiveFilterCommand(playbackSettings, Archive.Server.Version);
		}

		private SetChannelsTimeGapsFilterCommand BuildChannelsTimeGapsFilterCommand(PlaybackSettings playbackSettings)
		{
			return new SetChannelsTimeGapsFilterCommand(playbackSettings, Archive.Server.Version);
		}

		/// <summary>
		/// Queued like any settings change. A copy of the applied settings with only the position
		/// changed makes ApplySettingsIfNeeded take its rewind branch when the position differs.
		/// The empty onStop leaves _playbackSettings untouched.
		/// </summary>
		private Task RewindInternal(DateTime newPosition)
		{
			return _applyingSettings.Enqueue(() =>
			{
				var newPlaybackSettings = _playbackSettings.Copy();
				newPlaybackSettings.Position = newPosition;
				var requests = ApplySettingsIfNeeded(newPlaybackSettings);
				return SendRequests(requests, () => { });
			}, CancellationToken.None);
		}

		[PublicAPI]
		public void Pause()
		{
			// Ignored while SendRequests is waiting for a stop to complete.
			if (_suspendPause)
				return;
			// IsPaused is raised only on the first suspension, not on repeated calls.
			_ack.Suspend(out var alreadySuspended);
			if (!alreadySuspended)
				IsPaused = true;
		}

		[PublicAPI]
		public void Continue()
		{
			// Only an actual change unpauses the subscription; in Video mode it then sends two
			// one-more frame requests.
			_ack.Enable(out var changed);
			if (changed)
			{
				IsPaused = false;
				RequestMore();
				RequestMore();
			}
		}

		private void RequestMore()
		{
			if (_confirmationMode == TelreRexArchiveConfirmationMode.Video)
				SendRequest(RequestArchiveFramesCommand.RequestOneMore);
		}

		internal override void OnNewMessage(TelreRexMessage msg)
		{
			switch (msg)
			{
				case PlayerSignal signal:
					// Although break leaves the switch, the confirmation check below still runs
					// for this message.
					if (signal.IsDisconnected)
					{
						_stopAwaiter.Close();
						Close();
						break;
					}
					if (signal.IsConnectionLimit)
						ConnectionsLimit?.Invoke(this, EventArgs.Empty);
					else if (signal.IsNoDisks)
						NoDisks?.Invoke(this, EventArgs.Empty);
					break;

				case ArchiveDaysMessage daysMessage:
					HandleMessage(daysMessage);
					break;

				case ArchiveTimesMessage timesMessage:
					HandleMessage(timesMessage);
					break;

				case PlayerPositionMessage positionMessage:
					OnPosition(positionMessage);
					break;

				case TelreRexImageBlock block:
					// Any media-bearing message means playback is running, so IsStopped is
					// cleared.
					IsStopped = false;
					OnNewBlock(block);
					break;

				case TelreRexAudioPacket audioPacket:
					IsStopped = false;
					OnNewAudio(audioPacket);
					break;

				case LogEntry logEntry:
					IsStopped = false;
					OnNewLogEntry(logEntry);
					break;

				case IUserActionLogEntry logEntry:
					IsStopped = false;
					OnNewUserAction(logEntry);
					break;

				case UserMessage userMessage:
					IsStopped = false;
					OnNewUserMessage(userMessage);
					break;

				case VideoAnalyticsMessage videoAnalyticsMessage:
					IsStopped = false;
					OnNewVideoAnalyticsMessage(videoAnalyticsMessage);
					break;
			}
			// After handling, a message that needs confirmation asks for one more frame unless the
			// subscription is paused.
			if (msg.ShouldBeConfirmed && !_ack.IsSuspended)
				RequestMore();
		}

		private void OnNewVideoAnalyticsMessage(VideoAnalyticsMessage msg)
		{
			var analytics = AnalyticsConverter.Convert(msg, TimeSpan.Zero);
			RaiseNewMedia(analytics);
		}

		/// <summary>
		/// Makes consecutive log packets with the same original timestamp distinct. Example: three
		/// entries all at 10:00:00 while the direction is above Stop come out as 10:00:00, +1 tick
		/// and +2 ticks. With any other direction the ticks are subtracted instead.
		/// </summary>
		private void FixTimeAndRaiseNewMedia([NotNull] LogMessage logMessage)
		{
			var timestamp = logMessage.Timestamp;
			if (timestamp == _previousLogMessageOriginalTime && _previousLogMessageTime.HasValue)
				logMessage.Timestamp = _previousLogMessageTime.Value.AddTicks(_playbackSettings.Direction > ArchivePlayDirection.Stop ? 1 : -1);
			_previousLogMessageOriginalTime = timestamp;
			_previousLogMessageTime = logMessage.Timestamp;
			RaiseNewMedia(logMessage);
		}

		private void OnNewLogEntry([NotNull] LogEntry logEntry)
		{
			var converted = _logEntriesConverter.Convert(logEntry, true);
			FixTimeAndRaiseNewMedia(converted);
		}

		private void OnNewUserAction(IUserActionLogEntry userActionLogEntry)
		{
			if (_logEntriesConverter.TryConvert(userActionLogEntry, true, out LogMessage converted))
				FixTimeAndRaiseNewMedia(converted);
		}

		private void OnNewUserMessage(UserMessage userMessage)
		{
			var converted = _userMessageConverter.ConvertUserMessage(userMessage);
			FixTimeAndRaiseNewMedia(converted);
		}

		/// <summary>
		/// A reset that the stop awaiter does not take as its signal means the end of the current
		/// day. The day switch is tried first; if there is no further day, the subscription stops
		/// and EndOfRecording is raised.
		/// </summary>
		private void OnPosition([NotNull] PlayerPositionMessage message)
		{
			if (message.IsReset)
			{
				if (!_stopAwaiter.SignalReceived())
				{
					if (HandleDaySwitch())
						return;
					IsStopped = true;
					EndOfRecording?.Invoke(this, EventArgs.Empty);
				}
				else if (!_setIsStoppedFlagOnlyIfEndIsReached)
					IsStopped = true;
				//Else: if we get the position reset during rewinding by previews, that means the server does not have archive.
			}
			else
			{
				// Any ordinary position report clears IsStopped and moves the play head.
				IsStopped = false;
				CurrentPosition = message.Position;
			}
		}

		private void OnNewBlock([NotNull] TelreRexImageBlock block)
		{
			// The block is split into images, which pass through the deblocker before each one is
			// raised.
			var images = block.Deblock();
			_deblocker.Process(images, null);
			foreach (var image in images)
				RaiseNewMedia(image);
		}

		private void OnNewAudio([NotNull] TelreRexAudioPacket audio)
		{
			var cloned = ConvertAudioPacket(audio);
			RaiseNewMedia(cloned);
		}

		internal static TelreRexAudio ConvertAudioPacket([NotNull] TelreRexAudioPacket audio)
		{
			return new TelreRexAudio
			{
				ChannelID = audio.ChannelID,
				SubChannelID = audio.SubChannelID,
				KeyFrameIdx = audio.KeyFrameIdx,
				InitialTimestamp = audio.Timestamp,
				Timestamp = audio.Timestamp,
				Data = audio.Data,
				SampleRate = audio.SampleRate,
				AudioCodecType = audio.AudioCodecType,
				FpsOrArchiveOffset = audio.FpsOrArchiveOffset,
				InitialCorrection = TimeSpan.Zero,
			};
		}

		/// <summary>
		/// Every packet is stamped with the current SequenceID. In normal mode it also moves
		/// CurrentPosition and goes to subscribers. In preview mode it never reaches
		/// base.RaiseNewMedia and is dropped if it falls outside the preview window.
		/// </summary>
		protected override void RaiseNewMedia(MediaPacket mediaPacket)
		{
			if (!IsAcquiringPreviews)
			{
				mediaPacket.PlayerSequenceID = _playbackSettings.SequenceID;
				CurrentPosition = mediaPacket.Timestamp;
				base.RaiseNewMedia(mediaPacket);
			}
			else
			{
				mediaPacket.PlayerSequenceID = _playbackSettings.SequenceID;
				if (mediaPacket.Timestamp >= _previewInterval.Item1 && mediaPacket.Timestamp <= _previewInterval.Item2)
					NewPreviewMedia?.Invoke(this, mediaPacket);
			}
		}

		private void HandleMessage([NotNull] ArchiveTimesMessage message)
		{
			// Records is reported as changed only when a pending request was dequeued and
			// UpdateRecordsForADay reports a change.
			lock (_syncRoot)
				if (_acquireDayInfos.TryDequeue(out Tuple<DateTime, StorageFilter> filterInfo) && _records.UpdateRecordsForADay(filterInfo.Item1, message.StorageRecords, filterInfo.Item2))
					OnPropertyChanged(nameof(Records));
		}

		private void HandleMessage([NotNull] ArchiveDaysMessage message)
		{
			// The days list is stored with the filter of the last day-list request.
			lock (_syncRoot)
				_records.UpdateDaysList(message.ArchiveDays, _acquireDaysFilter);
		}

		private void HandleAddFileSignal([NotNull] AddFileSignal signal)
		{
			lock (_syncRoot)
				_records.AddArchiveRecordsInfoByStorageItem(signal.File);
		}

		private void HandleRemoveFileSignal([NotNull] RemoveFileSignal signal)
		{
			lock (_syncRoot)
				_records.RemoveArchiveRecordsInfoByStorageItem(signal.File);
		}

		/// <summary>
		/// Tries to move to next/previously recorded day.
		/// </summary>
		/// <returns>True if it worked (the next day found).</returns>
		private bool HandleDaySwitch()
		{
			// Backward moves to the last second of the previous recorded day: a day starting at
			// midnight D becomes D plus one day minus one second, i.e. 23:59:59 on D. Forward
			// moves to the start of the next day. With Stop or no such day, MinValue remains as
			// the "nothing found" marker.
			var newPosition = DateTime.MinValue;
			lock (_syncRoot)
				switch (_playbackSettings.Direction)
				{
					case ArchivePlayDirection.Backward when _records.TryGetPreviousDay(CurrentPosition, out var previousDay):
						newPosition = previousDay.AddDays(1).AddSeconds(-1);
						break;
					case ArchivePlayDirection.Forward when _records.TryGetNextDay(CurrentPosition, out var nextDay):
						newPosition = nextDay;
						break;
				}
			if (newPosition == DateTime.MinValue)
			{
				//The end of the archive was reached
				_playbackSettings.Direction = ArchivePlayDirection.Stop;
				return false;
			}
			// The rewind is queued outside the lock, and this method does not wait for it.
			RewindInternal(newPosition);
			return true;
		}

		/// <summary>
		/// Calls are dropped unless PlayerLog is defined.
		/// </summary>
		[Conditional("PlayerLog")]
		private void DebugLog(string message)
		{
		}

		[NotNull, ItemNotNull]
		private async Task SendRequests([NotNull, ItemNotNull] IEnumerable<BinaryCommand> requests, [NotNull] Action onStop)
		{
			var alreadyStopped = false;
			bool filterSet = false;
			foreach (var request in requests)
			{
				switch (request)
				{
					case SetStopDirectionCommand _:
						if (_playbackSettings.Direction != ArchivePlayDirection.Stop)
						{
							_suspendPause = true;
							Continue();
							await _stopAwaiter.AwaitNextSignal().ConfigureAwait(false);
							_suspendPause = false;
							//We have to change position and other flags only after the pause, because at that moment the rendering can still be in progress.
							onStop();
							alreadyStopped = true;
						}
						else
							onStop();
						continue;

					case SetArchiveFilterCommand setFilter:
						// The position is taken from the filter's time index before the filter is
						// sent.
						CurrentPosition = TimeConverter.TimeIndexToTime(setFilter.Filter.TimePosition);
						filterSet = true;
						break;

					case RewindArchiveCommand rewind:
						CurrentPosition = rewind.Position;
						break;

					case GetArchiveDaysListCommand _:
						// Before a day-list request, the received-days state is reset and the
						// current filter is recorded as the one the reply belongs to.
						lock (_syncRoot)
							_records.ResetDaysReceived();
						_acquireDaysFilter = _playbackSettings.CreateFilter();
						break;
				}
				SendRequest(request);
			}
			if (filterSet && !alreadyStopped)
				onStop();
		}

		[NotNull]
		private Task ApplySettingsForcedAsync([NotNull] PlaybackSettings playbackSettings)
		{
			// Not queued through _applyingSettings. In Video mode the batch also asks for the
			// first frame.
			var requests = new PlayerRequests();
			requests.AddRequest(BuildFilterCommand(playbackSettings));
			if (IsExport)
			{
				requests.AddRequest(BuildChannelsTimeGapsFilterCommand(playbackSettings));
			}

			if (_confirmationMode == TelreRexArchiveConfirmationMode.Video)
				requests.AddRequest(RequestArchiveFramesCommand.RequestOneMore);
			return SendRequests(requests, () => { });
		}

		[NotNull]
		private PlayerRequests ApplySettingsIfNeeded([NotNull] PlaybackSettings playbackSettings)
		{
			EnsureConnected();
			var playerRequests = new PlayerRequests();
			var newDirection = playbackSettings.GetDirection();
			if (!_playbackSettings.AreFiltersEqual(playbackSettings))
			{
				// With an empty filter only the filter command (and the export gaps filter) is
				// sent: no stop, no day list and no direction.
				var hasArchiveToPlay = !playbackSettings.IsEmptyFilter;
				if (hasArchiveToPlay)
					playerRequests.TryAddStop();
				playerRequests.AddRequest(BuildFilterCommand(playbackSettings));
				if (IsExport)
				{
					playerRequests.AddRequest(BuildChannelsTimeGapsFilterCommand(playbackSettings));
				}
				if (hasArchiveToPlay)
				{
					playerRequests.AddRequest(GetAcquireDaysCommand());
					playerRequests.AddDirectionRequest(newDirection);
				}
			}
			else if (_playbackSettings.Position != playbackSettings.Position || playbackSettings.ForceRewind)
			{
				playerRequests.TryAddStop();
				playerRequests.AddRequest(new RewindArchiveCommand(playbackSettings.Position));
				playerRequests.AddDirectionRequest(newDirection);
				// The force flag is cleared on the caller's object once a rewind has been built
				// for it.
				playbackSettings.ForceRewind = false;
			}
			else if (_playbackSettings.Direction != playbackSettings.Direction)
			{
				playerRequests.TryAddStop();
				playerRequests.AddDirectionRequest(newDirection);
			}
			var newSpeed = playbackSettings.Speed;
			if (!_playbackSettings.Speed.Equals(newSpeed))
				playerRequests.AddRequest(new SetArchiveFrameReceiveModeCommand(newSpeed));
			return playerRequests;
		}

		private bool HasCameraPlayPermissions(int channelID)
		{
			var channels = Archive.Server.Channels;
			// Channel IDs outside the server's channel list, including negative ones such as -1,
			// are allowed. Only known channels are checked for CanReadArchive.
			return channelID < 0 || channelID >= channels.Count || channels[channelID].CanReadArchive;
		}

		private bool HasLogPlayPermissions()
		{
			return Archive.Server.CanPlayLog;
		}
	}
}
