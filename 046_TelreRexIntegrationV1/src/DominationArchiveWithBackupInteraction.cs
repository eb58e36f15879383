/*
 * Presents one archive playback interface over an original archive connection plus connections to
 * backup servers that hold reserve copies of some channels. Positioning and play commands go
 * through ActualizeActiveBackups. It looks up backup history for the enabled channels at the
 * position via HistoryCache, connects the backup servers via BackupsCache, runs the command on the
 * original and every backup, and lets TrySelectActiveSegment pick the segments that feed frames by
 * comparing next-frame times in reserved-server time. Frames from a backup are mapped back to the
 * reserved channel and time before they reach the caller. Position changes, play commands and
 * frame taking share one semaphore, and backups are used only after ConnectAsync has stored
 * connection info.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Archive;
using TelreRex.Common;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Play.Video;

namespace TelreRex.IntegrationV1
{
    /// <summary>
    /// Callers always use channel numbers and times of the reserved (original) server. Each Segment
    /// records how one reserved channel maps to a channel and time shift on a backup server, and
    /// the active segments are either only backups or only the original, never both.
    /// </summary>
    public sealed class DominationArchiveWithBackupInteraction : NotifyObject, IArchiveInteraction, IDisposable
    {
        /// <summary>
        /// Direction of the last play command. It decides whether history lookups take the next
        /// record after a position or the last one before it, and whether selection prefers the
        /// earliest or the latest next frame. SetPositionAsync leaves it unchanged.
        /// </summary>
        private bool IsForward { get; set; } = true;

        /// <summary>
        /// Backing field of ActiveSegments. Write it only through that property so PropertyChanged
        /// subscriptions follow the list.
        /// </summary>
        private IReadOnlyList<Segment> _activeSegments = Array.Empty<Segment>();
        /// <summary>
        /// Backup segments built for the current history records, whether or not they were selected
        /// as active. Property setters and per-channel mode calls fan out to all of them.
        /// </summary>
        private IReadOnlyList<Segment> _activatedBackups = Array.Empty<Segment>();
        /// <summary>
        /// Null until ConnectAsync. While it is null, ActualizeActiveBackups positions the original
        /// alone and never contacts a backup server.
        /// </summary>
        private ArchiveConnectionInfo? _connectionInfo;
        
        /// <summary>
        /// Keys are the enabled reserved channel indices; the values are always true.
        /// SetEnabledChannelsListAsync swaps in a new instance, so read the field once and use that
        /// reference.
        /// </summary>
        private ConcurrentDictionary<int, bool> _enabledChannels = new();
        
        private readonly IArchiveInteractionInternal _original;
        private readonly bool _isExport;
        /// <summary>
        /// Count of 1, so positioning, play commands and TryTakeFrameAsync run one at a time, and
        /// segment reselection never overlaps itself.
        /// </summary>
        private readonly SemaphoreSlim _operationSemaphore = new(1, 1);
        private readonly HistoryCache _historyCache;
        private readonly IBackupsCache _backupsCache;
        private readonly BackupServerRecordsSource _backupServerRecordsSource;
        private readonly SummarizedRecordsSource _serverRecordsSource;
        private readonly ChannelsRecordsSources _channelsRecordsSource;
        /// <summary>
        /// Shared with the backup server record source and passed to every history request made
        /// during playback, so history errors from both paths collect in one container.
        /// </summary>
        private readonly ErrorsContainer _errorsContainer;

        internal DominationArchiveWithBackupInteraction(VideoServerId serverId, IArchiveInteractionInternal original,
            IBackupChannelService backupChannelService, IServerProvider serverProvider, bool isExport)
            : this(serverId, original, backupChannelService, new BackupsCache(serverProvider), isExport)
        {
        }

        internal DominationArchiveWithBackupInteraction(VideoServerId serverId, IArchiveInteractionInternal original, IBackupChannelService backupChannelService,
            IBackupsCache backupsCache, bool isExport)
        {
            ServerId = serverId;
            _original = original;
            _isExport = isExport;
            _historyCache = new HistoryCache(backupChannelService);
            _backupsCache = backupsCache;
            // The original alone is active from the start, so frames can flow before any backup
            // history is fetched.
            ActiveSegments = new[]
            {
                Segment.Create(_original)
            };
            _errorsContainer = new ErrorsContainer();
            _backupServerRecordsSource = new BackupServerRecordsSource(ServerId, _historyCache, _errorsContainer);
            // The summed source gets a container of its own, while the backup source above reports
            // into _errorsContainer.
            _serverRecordsSource = new SummarizedRecordsSource(new ErrorsContainer());
            _serverRecordsSource.Add(_original.ServerRecordsSource);
            _serverRecordsSource.Add(_backupServerRecordsSource);
            _channelsRecordsSource = new ChannelsRecordsSources(CreateChannelSummarizedRecordSource);

            // Factory that ChannelsRecordsSources calls per marker. It sums the original's record
            // source for that marker with the backup record source for the channel, and both
            // report into the caller's container. Only the summed source gets the onDispose
            // callback; the backup part gets a no-op.
            ChannelSummarizedRecordSource CreateChannelSummarizedRecordSource(int channelID, Marker marker,
                ErrorsContainer errors, Action<IChannelRecordsSource> onDispose)
            {
                var summarizedRecordSource = new ChannelSummarizedRecordSource(new ErrorsContainer(), onDispose);
                summarizedRecordSource.Add(_original.GetRecordsSourceFor(marker, errors));
                summarizedRecordSource.Add(new BackupChannelRecordsSource(ServerId, channelID, _historyCache, errors, _ => { }));
                return summarizedRecordSource;
            }
        }

        /// <summary>
        /// The setter moves handlers only when the ordered sequence of interactions changes, so
        /// reselecting the same servers with new ranges or offsets keeps the current subscriptions.
        /// Example: [B] replaced by [B] with another range touches nothing; [original] replaced by
        /// [B] unsubscribes the original and subscribes B.
        /// </summary>
        private IReadOnlyList<Segment> ActiveSegments
        {
            get => _activeSegments;
            set
            {
                var oldSegments = _activeSegments;
                _activeSegments = value;
                if (
                    _activeSegments.Select(s => s.Interaction).SequenceEqual(
                        oldSegments.Select(s => s.Interaction)) == false)
                {
                    foreach (var oldSegment in oldSegments)
                    {
                        oldSegment.Interaction.PropertyChanged -= InteractionOnPropertyChanged;
                    }

                    foreach (var segment in _activeSegments)
                    {
                        segment.Interaction.PropertyChanged += InteractionOnPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Guards comparing and replacing _activatedRecords, and the final swap of
        /// _activatedBackups and ActiveSegments inside ActualizeActiveBackups.
        /// </summary>
        private readonly object _actualizeActiveBackupsCriticalSection = new();
        private VideoServerId ServerId { get; }

        /// <summary>
        /// History records that _activatedBackups was last built from. ActualizeActiveBackups
        /// compares the next lookup with this list to reuse existing backup segments instead of
        /// activating them again.
        /// </summary>
        private IReadOnlyList<ChannelReservingRecord> _activatedRecords = Array.Empty<ChannelReservingRecord>();

        /// <summary>
        /// Both children are detached from the summed server source before they are disposed. The
        /// backups cache disposes every cached backup interaction, and the original is disposed
        /// here too, so the wrapper owns the interaction passed to its constructor.
        /// </summary>
        public void Dispose()
        {
            _serverRecordsSource.Remove(_original.ServerRecordsSource);
            _serverRecordsSource.Remove(_backupServerRecordsSource);
            _historyCache.Dispose();
            _backupsCache.Dispose();
            _original.Dispose();
            _backupServerRecordsSource.Dispose();
            _serverRecordsSource.Dispose();
            _operationSemaphore.Dispose();
        }

        /// <summary>
        /// Subscribers see only the original's disconnect and end-of-recording events; events of
        /// backup interactions are not forwarded.
        /// </summary>
        public event EventHandler? Disconnected
        {
            add => _original.Disconnected += value;
            remove => _original.Disconnected -= value;
        }

        public event EventHandler? EndOfRecording
        {
            add => _original.EndOfRecording += value;
            remove => _original.EndOfRecording -= value;
        }

        /// <summary>
        /// Reports stopped only when every active segment is stopped. With the original alone
        /// active, this equals the original's own state.
        /// </summary>
        public bool IsStopped => ActiveSegments.All(s => s.Interaction.IsStopped);

        /// <summary>
        /// The getter reads only the original. The setter also writes every activated backup,
        /// selected or not. Backups activated later copy this and the three properties below from
        /// the wrapper through SetTheSameProperties.
        /// </summary>
        public bool ReceivePreviews
        {
            get => _original.ReceivePreviews;
            set
            {
                _original.ReceivePreviews = value;
                foreach (var actual in _activatedBackups.Select(b => b.Interaction))
                {
                    actual.ReceivePreviews = value;
                }
            }
        }

        public bool WithDelta
        {
            get => _original.WithDelta;
            set
            {
                _original.WithDelta = value;
                foreach (var actual in _activatedBackups.Select(b => b.Interaction))
                {
                    actual.WithDelta = value;
                }
            }
        }

        public int SkipSeconds
        {
            get => _original.SkipSeconds;
            set
            {
                _original.SkipSeconds = value;
                foreach (var actual in _activatedBackups.Select(b => b.Interaction))
                {
                    actual.SkipSeconds = value;
                }
            }
        }

        public bool IsAlarmPlaying
        {
            get => _original.IsAlarmPlaying;
            set
            {
                _original.IsAlarmPlaying = value;
                foreach (var actual in _activatedBackups.Select(b => b.Interaction))
                {
                    actual.IsAlarmPlaying = value;
                }
            }
        }

        public bool CanAlarmPlaying => _original.CanAlarmPlaying;
        public Marker Marker => _original.Marker;
        IServerId IArchiveInteraction.ServerId => ServerId;

        /// <summary>
        /// Read from the original by reserved channel. ActualizeActiveBackups uses it to decide
        /// whether a newly activated backup channel should request audio.
        /// </summary>
        public bool IsRequestingAudio(int channelID)
        {
            return _original.IsRequestingAudio(channelID);
        }

        /// <summary>
        /// The mode is applied to the original first, then, one after another, to each activated
        /// backup that reserves this channel, using that backup's own channel index. Example:
        /// reserved channel 3 backed by channel 7 leads to SetAudioModeAsync(7, value) on the
        /// backup server.
        /// </summary>
        public async Task SetAudioModeAsync(int channelID, bool value,
            CancellationToken cancellationToken)
        {
            await _original.SetAudioModeAsync(channelID, value, cancellationToken);

            foreach (var backup in _activatedBackups)
            {
                if (backup.ReservedChannel == channelID)
                {
                    await backup.Interaction.SetAudioModeAsync(backup.BackupChannel, value, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Same fan-out as SetAudioModeAsync: the original by reserved index, then each matching
        /// backup by its backup channel index.
        /// </summary>
        public async Task SetAnalyticsPlayModeAsync(int channelID, bool value,
            CancellationToken cancellationToken)
        {
            await _original.SetAnalyticsPlayModeAsync(channelID, value, cancellationToken);

            foreach (var backup in _activatedBackups)
            {
                if (backup.ReservedChannel == channelID)
                {
                    await backup.Interaction.SetAnalyticsPlayModeAsync(backup.BackupChannel, value, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Pauses only the active segments; activated backups that are not selected keep their
        /// state. This does not take the operation semaphore.
        /// </summary>
        public void Pause()
        {
            foreach (var actual in ActiveSegments.Select(b => b.Interaction))
            {
                actual.Pause();
            }
        }

        /// <summary>
        /// Resumes all active segments at once. The returned task faults if any of them faults.
        /// </summary>
        public Task ContinueAsync(CancellationToken cancellationToken)
        {
            return Task.WhenAll(ActiveSegments.Select(s => s.Interaction.ContinueAsync(cancellationToken)));
        }

        /// <summary>
        /// The five positioning methods share this pattern: take the semaphore, define a
        /// per-segment setup, and let ActualizeActiveBackups run it on the original and on every
        /// backup found for the position. The using declaration releases the semaphore on every
        /// exit after it was taken. A cancelled wait throws before anything needs releasing.
        /// </summary>
        public async Task SetPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            await _operationSemaphore.WaitAsync(cancellationToken);
            using var sync = new DisposableToken<SemaphoreSlim>(_operationSemaphore,
                token => token.Instance.Release());

            async Task SetupSegment(Segment segment, CancellationToken ct)
            {
                // AdjustPosition shifts the position into backup-server time and clamps it into
                // the backup's recorded range. For the original segment it returns the position
                // unchanged.
                await segment.Interaction.SetPositionAsync(segment.AdjustPosition(position), ct);
            }

            await ActualizeActiveBackups(position, SetupSegment, nameof(SetPositionAsync), cancellationToken);
        }

        public async Task PlayFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            await _operationSemaphore.WaitAsync(cancellationToken);
            using var sync = new DisposableToken<SemaphoreSlim>(_operationSemaphore,
                token => token.Instance.Release());

            // Set before the lookup, because ActualizeActiveBackups passes the direction to the
            // history query and to segment selection.
            IsForward = true;

            async Task SetupSegment(Segment segment, CancellationToken ct)
            {
                // Seek, drop frames queued for the old position, start playing, then wait for a
                // first message or a stop. All setups finish before TrySelectActiveSegment runs,
                // so the wait gives it queued frames to read next-frame times from.
                await segment.Interaction.SetPositionAsync(segment.AdjustPosition(position), ct);
                segment.Interaction.ClearChannelsQueues();
                await segment.Interaction.PlayFromPositionAsync(segment.AdjustPosition(position), ct);
                await segment.Interaction.WaitForMessageOrStop(ct);
            }

            await ActualizeActiveBackups(position, SetupSegment, nameof(PlayFromPositionAsync), cancellationToken);
        }

        public async Task PlayBackFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            await _operationSemaphore.WaitAsync(cancellationToken);
            using var sync = new DisposableToken<SemaphoreSlim>(_operationSemaphore,
                token => token.Instance.Release());

            // Backward playback makes the history lookup take the last record starting before the
            // position, and makes selection prefer the latest next frame.
            IsForward = false;

            async Task SetupSegment(Segment segment, CancellationToken ct)
            {
                await segment.Interaction.SetPositionAsync(segment.AdjustPosition(position), ct);
                segment.Interaction.ClearChannelsQueues();
                await segment.Interaction.PlayBackFromPositionAsync(segment.AdjustPosition(position), ct);
                await segment.Interaction.WaitForMessageOrStop(ct);
            }

            await ActualizeActiveBackups(position, SetupSegment, nameof(PlayBackFromPositionAsync), cancellationToken);
        }

        public async Task PlayOneFrameFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            await _operationSemaphore.WaitAsync(cancellationToken);
            using var sync = new DisposableToken<SemaphoreSlim>(_operationSemaphore,
                token => token.Instance.Release());

            // Single-frame steps also set the direction, so a following TryTakeFrameAsync
            // reselects segments the same way.
            IsForward = true;

            async Task SetupSegment(Segment segment, CancellationToken ct)
            {
                await segment.Interaction.PlayOneFrameFromPositionAsync(segment.AdjustPosition(position), ct);
            }

            await ActualizeActiveBackups(position, SetupSegment, nameof(PlayOneFrameFromPositionAsync), cancellationToken);
        }

        public async Task PlayOneFrameBackFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            await _operationSemaphore.WaitAsync(cancellationToken);
            using var sync = new DisposableToken<SemaphoreSlim>(_operationSemaphore,
                token => token.Instance.Release());

            IsForward = false;

            async Task SetupSegment(Segment segment, CancellationToken ct)
            {
                await segment.Interaction.PlayOneFrameBackFromPositionAsync(segment.AdjustPosition(position), ct);
            }

            await ActualizeActiveBackups(position, SetupSegment, nameof(PlayOneFrameBackFromPositionAsync), cancellationToken);
        }

        /// <summary>
        /// The info is stored before connecting and whatever the report says. From then on
        /// ActualizeActiveBackups reuses it to connect backup servers.
        /// </summary>
        public Task<IConnectionReport> ConnectAsync(ArchiveConnectionInfo connectionInfo, CancellationToken cancellationToken)
        {
            _connectionInfo = connectionInfo;
            return _original.ConnectAsync(connectionInfo, cancellationToken);
        }

        public async Task<bool> EnableChannelAsync(int channelID, CancellationToken cancellationToken)
        {
            // The channel is tracked only if the original accepts it; a refusal leaves the tracked
            // set unchanged.
            if (await _original.EnableChannelAsync(channelID, cancellationToken) == false)
            {
                return false;
            }

            var added = false;
            // Only the add factory sets the flag. The backup record source is told about the
            // channel set when the channel is new, not when it was already enabled.
            _enabledChannels.AddOrUpdate(channelID,
                _ =>
                {
                    added = true;
                    return true;
                }, (_,_) => true);

            if (added)
            {
                _backupServerRecordsSource.OnActiveChannelsChanged(_enabledChannels.Keys.ToArray());
            }

            return true;
        }

        public async Task<bool> DisableChannelAsync(int channelID, CancellationToken cancellationToken)
        {
            if (await _original.DisableChannelAsync(channelID, cancellationToken) == false)
            {
                return false;
            }

            // The backup record source is notified only when the channel was actually tracked
            // before.
            if (_enabledChannels.TryRemove(channelID, out _))
            {
                _backupServerRecordsSource.OnActiveChannelsChanged(_enabledChannels.Keys.ToArray());
            }

            return true;
        }

        public async Task SetEnabledChannelsListAsync(IReadOnlyList<int> enabledChannelsID,
            CancellationToken cancellationToken)
        {
            // The original is updated first. A fresh dictionary then replaces the tracked set, and
            // the old instance is emptied, so code still holding it sees no channels. The backup
            // record source is notified every time, even when the list is unchanged.
            await _original.SetEnabledChannelsListAsync(enabledChannelsID, cancellationToken);
            var oldCollection = _enabledChannels;
            _enabledChannels = new ConcurrentDictionary<int, bool>(enabledChannelsID.Select(id => KeyValuePair.Create(id, true)));
            oldCollection.Clear();
            _backupServerRecordsSource.OnActiveChannelsChanged(_enabledChannels.Keys.ToArray());
        }

        /// <summary>
        /// Получения источника записей
        /// Объединённую информацию о записях архива
        /// </summary>
        public IRecordsSource GetRecordsSourceFor(Marker marker,
            ErrorsContainer errorsContainer)
        {
            // Served by the per-marker channel sources built by the factory in the constructor,
            // which sum original and backup records.
            return _channelsRecordsSource.GetRecordsSourceFor(marker, errorsContainer);
        }

        /// <summary>
        /// Объединённый источник информации о записях сервера
        /// </summary>
        public IRecordsSource ServerRecordsSource => _serverRecordsSource;

        /// <summary>
        /// Segments are scanned in order, and the first one whose TryTranslate accepts the channel
        /// answers, even if it has no frame queued. The original accepts every channel and is
        /// active only alone. NextFrameTime becomes MinValue when nothing is queued.
        /// </summary>
        public async Task<ChannelMessage?> TryPeekFrameAsync(int channelID, TimeSpan timeout, CancellationToken cancellationToken)
        {
            foreach (var segment in ActiveSegments)
            {
                if (!segment.TryTranslate(channelID, out var backupChannel))
                {
                    continue;
                }

                var message = await segment.Interaction.TryPeekFrameAsync(backupChannel, timeout, cancellationToken);
                if (message is not null)
                {
                    message = AdjustTimeAndSource(message, segment);
                }

                Statistic.NextFrameTime = message?.Timestamp ?? DateTime.MinValue;
                return message;
            }

            Statistic.NextFrameTime = DateTime.MinValue;

            return null;
        }

        /// <summary>
        /// Synchronous twin of TryPeekFrameAsync with the same segment order, translation and
        /// statistic update.
        /// </summary>
        public ChannelMessage? TryPeekFrame(int channelID)
        {
            foreach (var segment in ActiveSegments)
            {
                if (!segment.TryTranslate(channelID, out var backupChannel))
                {
                    continue;
                }

                var message = segment.Interaction.TryPeekFrame(backupChannel);
                if (message is not null)
                {
                    message = AdjustTimeAndSource(message, segment);
                }

                Statistic.NextFrameTime = message?.Timestamp ?? DateTime.MinValue;
                return message;
            }

            Statistic.NextFrameTime = DateTime.MinValue;

            return null;
        }

        public FrameSourceStatistic Statistic { get; } = new FrameSourceStatistic();

        /// <summary>
        /// Runs under the operation semaphore, so a positioning call cannot reselect segments in
        /// the middle of a take. A null result moves on to the next segment. The explicit finally
        /// releases the semaphore on every return path.
        /// </summary>
        public async Task<ChannelMessage?> TryTakeFrameAsync(int channelID, CancellationToken cancellationToken)
        {
            await _operationSemaphore.WaitAsync(cancellationToken);
            var sync = new DisposableToken<SemaphoreSlim>(_operationSemaphore,
                token => token.Instance.Release());

            try
            {
                foreach (var segment in ActiveSegments)
                {
                    if (!segment.TryTranslate(channelID, out var backupChannel))
                    {
                        continue;
                    }

                    var message = await segment.Interaction.TryTakeFrameAsync(backupChannel, cancellationToken);
                    if (message is null)
                    {
                        continue;
                    }

                    // A stop message is returned without mapping back and without reselection.
                    if (message.MessageType == ChannelMessageType.Stop)
                    {
                        return message;
                    }

                    message = AdjustTimeAndSource(message, segment);
                    // Each taken frame triggers reselection at its reserved-server timestamp, with
                    // no setup. Playback can thus switch between the original and backups as soon
                    // as the history at that time changes or another source's next frame becomes
                    // nearer.
                    await ActualizeActiveBackups(message.Timestamp, null, nameof(TryTakeFrameAsync),
                        cancellationToken);

                    Statistic.CurrentFrameTime = message.Timestamp;
                    // One debug string per active segment after reselection, joined by spaces.
                    // Example: "3->host[7] range" for a backup, or just the host name for the
                    // original.
                    Statistic.NextFrameSource = ActiveSegments.Aggregate(new StringBuilder(),
                        (builder, seg) => builder.Append(seg.ToDebugString()).Append(' ')).ToString();
                    
                    return message;
                }

                return null;
            }
            finally
            {
                sync?.Dispose();
            }
        }

        public bool IsFrameValid(ChannelMessage channelMessage)
        {
            // A frame is valid if some active segment comes from the frame's server and accepts
            // its channel, and that segment's interaction accepts the frame. Mapped backup frames
            // carry the backup's Marker, which lets them match their own segment.
            return ActiveSegments.Where(segment =>
                    segment.Interaction.Marker == channelMessage.Server &&
                    segment.TryTranslate(channelMessage.ChannelID, out var backupChannel))
                .Any(segment => segment.Interaction.IsFrameValid(channelMessage));
        }

        public Task FlushStorageAsync(CancellationToken cancellationToken)
        {
            // Flushes all active segments at once. The returned task faults if any flush faults.
            return Task.WhenAll(ActiveSegments.Select(s => s.Interaction.FlushStorageAsync(cancellationToken)));
        }

        /// <summary>
        /// Maps a frame from a backup server back to how the caller sees it: the reserved channel
        /// number, the backup's marker, and reserved-server time. Example: with Offset +5 s a
        /// backup frame stamped 10:00:35 is returned as 10:00:30. Messages from the original
        /// segment are returned as they are.
        /// </summary>
        private static ChannelMessage AdjustTimeAndSource(ChannelMessage message, Segment segment)
        {
            // A negative ReservedChannel marks the original segment. Its frames already use
            // reserved channel numbers and times.
            if (segment.ReservedChannel < 0)
            {
                return message;
            }

            // The clone keeps the backup interaction's own message untouched, while the caller
            // receives the remapped copy.
            message = message.Clone();
            message.ChannelID = segment.ReservedChannel;
            message.Server = segment.Interaction.Marker;
            message.Timestamp -= segment.Offset;

            return message;
        }

        /// <summary>
        /// Refreshes backup segments for a position and picks the active ones. Pass a setup to
        /// position every segment first, or null (as TryTakeFrameAsync does) to reselect only. The
        /// reason argument is not read here.
        /// </summary>
        private async Task ActualizeActiveBackups(DateTime position, Func<Segment, CancellationToken, Task>? setup,
            string reason, CancellationToken cancellationToken)
        {
            // Snapshot of the enabled channels, so the history query and segment selection use the
            // same list even if channels change meanwhile.
            var channelsIds = _enabledChannels.Keys.ToList();
            var original = Segment.Create(_original);
            if (_connectionInfo == null)
            {
                if (setup is not null)
                {
                    await setup(original, cancellationToken);
                }

                ActiveSegments = new[] 
                { 
                    original 
                };
                
                return;
            }

            // Backup records of the enabled channels at the position, in the current direction,
            // possibly served from cache.
            var records =
                await _historyCache.GetBackupHistoryAsync(ServerId, channelsIds, position, IsForward, _errorsContainer,
                    cancellationToken);
            IReadOnlyList<Segment> activatedBackups = Array.Empty<Segment>();
            var isTheSame = false;

            lock (_actualizeActiveBackupsCriticalSection)
            {
                // The existing backups are reused only when the records match in order and every
                // backup server they name already has an activated segment. Otherwise the new
                // records are remembered and all segments are rebuilt.
                if (_activatedRecords.SequenceEqual(records))
                {
                    if (records.Select(r => r.BackupChannel.ServerId).Distinct().All(serverId => _activatedBackups.Any(segment => serverId.Equals(segment.Interaction.ServerId))))
                    {
                        isTheSame = true;
                        activatedBackups = _activatedBackups;
                    }
                    else
                    {
                        _activatedRecords = records;
                    }
                }
                else
                {
                    _activatedRecords = records;
                }
            }

            if (isTheSame == false)
            {
                var backups = new List<Segment>();
                // Backup servers are activated one record at a time. Servers that cannot be found
                // or connected are skipped, so there can be fewer segments than records. Audio is
                // requested when the original requests it on the reserved channel.
                foreach (var record in records)
                {
                    var isAudioEnabled = IsRequestingAudio((int)record.ReservedChannel.Index);
                    var backupServer = await _backupsCache.TryGetOrActivateBackupServerAsync(record.BackupChannel,
                        isAudioEnabled, _connectionInfo, this, _isExport, cancellationToken);
                    if (backupServer == null)
                    {
                        continue;
                    }

                    backups.Add(Segment.Create(record, backupServer));
                }

                activatedBackups = backups;
            }

            if (setup is not null)
            {
                // The setup runs at once on every backup and on the original, including reused
                // backups. The original is always positioned, so it can take over if no backup is
                // selected.
                await Task.WhenAll(activatedBackups.Append(original).Select(segment => setup(segment, cancellationToken)));
            }

            // Selection fails while some relevant interaction is still filling and not stopped.
            // The loop tries up to ten times and waits 100 ms after each failure, about one second
            // in all, then falls back to the original alone and drops every backup segment. A
            // cancelled delay throws out of the method.
            for (var protectionCounter = 0; protectionCounter < TrySelectActiveSegmentRetryCount; protectionCounter++)
            {
                lock (_actualizeActiveBackupsCriticalSection)
                {
                    if (TrySelectActiveSegment(channelsIds, activatedBackups, _original, IsForward, out var segments))
                    {
                        _activatedBackups = activatedBackups;
                        ActiveSegments = segments;
                        return;
                    }
                }

                await Task.Delay(TrySelectActiveSegmentRetryDelayMilliseconds, cancellationToken);
            }

            _activatedBackups = Array.Empty<Segment>();
            ActiveSegments = new List<Segment>
            {
                Segment.Create(_original)
            };
        }

        /// <summary>
        /// Chooses between the original and the backups by the nearest next frame in
        /// reserved-server time. Forward example: the original's next frame is at 10:00:10 and the
        /// backups' are at 10:00:03 and 10:00:07, so min is 10:00:03 and the backups covering
        /// 10:00:03 become active. If the original's next frame were at 10:00:02, the original
        /// alone would be chosen. Ties go to the original.
        /// </summary>
        private static bool TrySelectActiveSegment(IReadOnlyList<int> channelsIds, IReadOnlyList<Segment> activatedBackups, IArchiveInteractionInternal original, bool isForward,
            [NotNullWhen(true)] out IReadOnlyList<Segment>? activeSegments)
        {
            var allBackupsNextFrames = new List<(Segment segment, DateTime nextFrameTime)>();
            var min = DateTime.MaxValue;
            var max = DateTime.MinValue;
            // Grouped by interaction, because one backup server can carry several reserved
            // channels through one connection.
            foreach (var backups in activatedBackups.GroupBy(s => s.Interaction))
            {
                if (TryGetBackupNextFrames(backups, isForward,
                        out var backupsNextFrameTimes, out var backupMin, out var backupMax))
                {
                    allBackupsNextFrames.AddRange(backupsNextFrameTimes);
                    if (backupMin < min)
                    {
                        min = backupMin;
                    }

                    if (backupMax > max)
                    {
                        max = backupMax;
                    }
                }
                else
                {
                    // A backup server with no queued frame is ignored once stopped. While it is
                    // still running, selection fails so the caller can retry after frames arrive.
                    if (backups.Key.IsStopped)
                    {
                        continue;
                    }

                    activeSegments = null;
                    return false;
                }
            }

            // The original has no queued frame for the enabled channels. If it is still running,
            // selection fails and is retried.
            if (!original.TryGetNextFrameTime(channelsIds, isForward, out var originalNextFrameTime))
            {
                if (original.IsStopped == false)
                {
                    activeSegments = null;
                    return false;
                }

                if (allBackupsNextFrames.Count == 0)
                {
                    activeSegments = new List<Segment>
                    {
                        Segment.Create(original)
                    };

                    return true;
                }
                else
                {
                    // The original is stopped but backups have frames. The extreme value makes any
                    // backup frame nearer in either direction.
                    originalNextFrameTime = isForward ? DateTime.MaxValue : DateTime.MinValue;
                }
            }

            if (allBackupsNextFrames.Count > 0)
            {
                if (isForward && min < originalNextFrameTime)
                {
                    activeSegments = allBackupsNextFrames
                        .Where(item => Contains(item.segment, item.nextFrameTime, min))
                        .Select(item => item.segment)
                        .ToList();

                    if (activeSegments.Count == 0)
                    {
                        activeSegments = new List<Segment>
                        {
                            Segment.Create(original)
                        };
                    }

                    return true;
                }

                // Backward counterpart: the latest backup next frame wins if it is after the
                // original's. Backups covering that time are selected.
                if (!isForward && max > originalNextFrameTime)
                {
                    activeSegments = allBackupsNextFrames
                        .Where(item => Contains(item.segment, item.nextFrameTime, max))
                        .Select(item => item.segment)
                        .ToList();

                    if (activeSegments.Count == 0)
                    {
                        activeSegments = new List<Segment>
                        {
                            Segment.Create(original)
                        };
                    }

                    return true;
                }
            }

            // Either the original's next frame is at least as near as any backup's, or no backup
            // has frames.
            activeSegments = new List<Segment> { Segment.Create(original) };
            return true;
        }

        private void InteractionOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Property changes from any active segment are re-raised by the wrapper under the same
            // property name.
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// nearestFrameTime is the earliest backup frame time when playing forward and the latest
        /// when playing backward.
        /// </summary>
        private static bool Contains(Segment segment, DateTime nextFrameTime, DateTime nearestFrameTime)
        {
            // Besides backups whose next frame is exactly the nearest one, this keeps backups
            // whose recorded range covers that time after the offset. Example: nearest 10:00:03,
            // and a segment with Offset +5 s and backup range 10:00:00–10:05:00 contains 10:00:08,
            // so it is kept even if its own next frame is later.
            return segment.Contains(nearestFrameTime) || nextFrameTime == nearestFrameTime;
        }

        /// <summary>
        /// Collects, for one backup server, the next frame of each of its backup channels that has
        /// one, converted to reserved-server time. Example: next backup frame 10:00:35 with Offset
        /// +5 s gives 10:00:30. The call fails when none of the server's channels has a queued
        /// frame.
        /// </summary>
        private static bool TryGetBackupNextFrames(
            IGrouping<IArchiveInteractionInternal, Segment> backups,
            bool isForward,
            [NotNullWhen(true)] out IReadOnlyList<(Segment segment, DateTime nextFrameTime)>? backupsNextFrameTimes,
            out DateTime min,
            out DateTime max)
        {
            var server = backups.Key;
            var list = new List<(Segment segment, DateTime nextFrameTime)>();
            min = DateTime.MaxValue;
            max = DateTime.MinValue;

            foreach (var backupChannel in backups)
            {
                if (!server.TryGetNextFrameTime(new[] { backupChannel.BackupChannel }, isForward,
                        out var nextFrameTime)) continue;
                nextFrameTime -= backupChannel.Offset;
                list.Add((backupChannel, nextFrameTime));
                if (nextFrameTime < min)
                {
                    min = nextFrameTime;
                }

                if (nextFrameTime > max)
                {
                    max = nextFrameTime;
                }
            }

            if (list.Count == 0)
            {
                backupsNextFrameTimes = null;
                return false;
            }

            backupsNextFrameTimes = list;
            return true;
        }

        /// <summary>
        /// Used by the retry loop in ActualizeActiveBackups: ten attempts with 100 ms between them.
        /// </summary>
        private const int TrySelectActiveSegmentRetryCount = 10;
        private const int TrySelectActiveSegmentRetryDelayMilliseconds = 100;

        /// <summary>
        /// Hands errors from backup history queries to the playback ErrorsContainer, wrapped as
        /// EnterpriseErrorDescriptor.
        /// </summary>
        private sealed class BackupChannelServiceReporter : IBackupChannelServiceReporter
        {
            private readonly ErrorsContainer _errorsContainer;

            public BackupChannelServiceReporter(ErrorsContainer errorsContainer)
            {
                _errorsContainer = errorsContainer;
            }

            public void AddError(string message)
            {
                _errorsContainer.AddError(new EnterpriseErrorDescriptor(message));
            }
        }

        /// <summary>
        /// Drops every reported error. Day-list queries use it, so their failures do not reach any
        /// container.
        /// </summary>
        private sealed class BackupChannelServiceReporterStub : IBackupChannelServiceReporter
        {
            public void AddError(string message)
            {
            }
        }

        /// <summary>
        /// Кеширует адрес сервера и список каналов
        /// </summary>
        private sealed class BackupsCache : IBackupsCache
        {
            /// <summary>
            /// Keeps one connected interaction per backup server and the backup channels enabled on
            /// it. All records naming that server share the connection, and Dispose closes them
            /// all.
            /// </summary>
            private IServerProvider ServerProvider { get; }

            private sealed record CacheItem(IArchiveInteractionInternal Interaction, List<uint> Channels);

            /// <summary>
            /// Keyed by backup server id. Entries are only ever added here; they are removed only
            /// by Dispose.
            /// </summary>
            private readonly ConcurrentDictionary<IServerId, CacheItem> _cache = new();
            /// <summary>
            /// Cancelled by Dispose. It is linked into the activation semaphore wait, so pending
            /// activations end once the cache is disposed.
            /// </summary>
            private readonly CancellationTokenSource _lifetime = new();
            private readonly SemaphoreSlim _criticalSection = new(1, 1);

            public BackupsCache(IServerProvider serverProvider)
            {
                ServerProvider = serverProvider;
            }

            /// <summary>
            /// A second call returns at once, because the first one already cancelled the lifetime
            /// source. Every cached interaction is disposed before the cache is cleared.
            /// </summary>
            public void Dispose()
            {
                if (_lifetime.IsCancellationRequested)
                {
                    return;
                }
                
                _lifetime.Cancel();
                
                foreach (var (interaction, _) in _cache.Values)
                {
                    interaction.Dispose();
                }

                _cache.Clear();
                _criticalSection.Dispose();
                _lifetime.Dispose();
            }

            /// <summary>
            /// Returns the cached interaction for the channel's server and enables the channel on
            /// it if needed. Otherwise it connects a new interaction with the wrapper's connection
            /// info. Returns null when the server is unknown, has no archive, cannot connect, or
            /// the wait is cancelled.
            /// </summary>
            public async ValueTask<IArchiveInteractionInternal?> TryGetOrActivateBackupServerAsync(
                ChannelId<VideoServerId> channelId,
                bool isAudioEnabled,
                ArchiveConnectionInfo connectionInfo,
                IArchiveInteraction paragon, bool isExport, CancellationToken cancellationToken)
            {
                var serverId = channelId.ServerId;
                var channelIndex = (int)channelId.Index;
                // Fast path without the semaphore. A server already cached only gets the new
                // channel enabled, and audio turned on when asked, before its index is recorded.
                if (_cache.TryGetValue(serverId, out var item))
                {
                    if (!item.Channels.Contains(channelId.Index))
                    {
                        await item.Interaction.EnableChannelAsync(channelIndex, cancellationToken);
                        
                        if (isAudioEnabled)
                        {
                            await item.Interaction.SetAudioModeAsync(channelIndex, true, cancellationToken);
                        }
                    
                        item.Channels.Add(channelId.Index);
                    }

                    return item.Interaction;
                }

                var backupServer = ServerProvider.TryFindServer(serverId);
                if (backupServer?.Archive == null)
                {
                    return null;
                }

                // Linking with the lifetime token makes the wait end when either the caller
                // cancels or the cache is disposed.
                using var linked = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, cancellationToken);
                SemaphoreSlim? criticalSection;
                try
                {
                    await _criticalSection.WaitAsync(linked.Token);
                    criticalSection = _criticalSection;
                }
                catch (Exception)
                {
                    return null;
                }

                // The releasing delegate ignores any exception from Release, for example when
                // Dispose has already disposed the semaphore.
                using var criticalSectionToken = new DisposableToken<SemaphoreSlim>(criticalSection, _ => { }, token =>
                {
                    try
                    {
                        token.Instance.Release();
                    }
                    catch (Exception)
                    {
                    }
                });

                // Checked again under the semaphore, because another call may have connected this
                // server while this one waited. Such a hit skips enabling the new channel.
                if (_cache.TryGetValue(serverId, out item))
                {
                    return item.Interaction;
                }

                IArchiveInteractionInternal? interaction = null;
                try
                {
                    interaction = (IArchiveInteractionInternal)backupServer.Archive.CreateSubscription(new BackupChannelServiceStub(), ServerProvider, isExport);
                    var report = await interaction.ConnectAsync(connectionInfo, cancellationToken);
                    // A failed connection is disposed and not cached, so a later call tries this
                    // server again.
                    if (report.IsSuccess == false)
                    {
                        interaction.Dispose();
                        return null;
                    }
                    
                    await interaction.EnableChannelAsync(channelIndex, cancellationToken);
                    
                    if (isAudioEnabled)
                    {
                        await interaction.SetAudioModeAsync(channelIndex, true, cancellationToken);
                    }

                    // The new backup starts with the paragon's previews, delta, skip and alarm
                    // settings; the wrapper passes itself as paragon.
                    SetTheSameProperties(interaction, paragon);

                    _cache.TryAdd(serverId, new CacheItem(interaction, new List<uint> { channelId.Index }));
                    
                    return interaction;
                }
                catch (Exception)
                {
                    interaction?.Dispose();
                    return null;
                }
            }

            private static void SetTheSameProperties(IArchiveInteraction interaction, IArchiveInteraction paragon)
            {
                interaction.ReceivePreviews = paragon.ReceivePreviews;
                interaction.WithDelta = paragon.WithDelta;
                interaction.SkipSeconds = paragon.SkipSeconds;
                interaction.IsAlarmPlaying = paragon.IsAlarmPlaying;
            }
        }

        /// <summary>
        /// Кэширует историю резервных записей
        /// Упрощает запросы на сервер
        /// </summary>
        private sealed class HistoryCache : IBackupHistoryCache
        {
            /// <summary>
            /// HistoryCache stores known backup record coverage per reserved channel and asks the
            /// backup channel service only for channels whose coverage misses the request.
            /// </summary>
            private readonly IBackupChannelService _backupChannelService;
            /// <summary>
            /// Cancelled on Dispose. It is also the token of the background refreshes started by
            /// the snapshot methods.
            /// </summary>
            private readonly CancellationTokenSource _lifeTime;

            /// <summary>
            /// Per (server, reserved channel), entries ordered by coverage start. Each entry pairs
            /// a time range whose records are known with the records inside it, ordered by
            /// reserved-server start.
            /// </summary>
            private readonly ConcurrentDictionary<ChannelId<VideoServerId>, SortedSet<CachedRecords>> _backupHistoryCache = new();
            /// <summary>
            /// Per (server, channel), the days that have backup records. An empty set means the
            /// channel was queried and has none.
            /// </summary>
            private readonly ConcurrentDictionary<ChannelId<VideoServerId>, SortedSet<DateTime>> _backupDaysOfHistoryCache = new();

            public HistoryCache(IBackupChannelService backupChannelService)
            {
                _backupChannelService = backupChannelService;
                _lifeTime = new CancellationTokenSource();
            }

            public void Dispose()
            {
                if (_lifeTime.IsCancellationRequested)
                {
                    return;
                }
                
                _lifeTime.Cancel();
                _lifeTime.Dispose();
            }

            /// <summary>
            /// Получения информации о резервных записях
            /// Использовать кэш при возможности
            /// </summary>
            public ValueTask<IReadOnlyList<ChannelReservingRecord>> GetBackupHistoryAsync(VideoServerId serverId,
                IEnumerable<int> channelsIndices, DateTime position, bool isForward, ErrorsContainer errors,
                CancellationToken cancellationToken)
            {
                // Position query: the records at the position, or the nearest one in the given
                // direction. Used during playback.
                return GetBackupHistoryInternalAsync(serverId, channelsIndices, position, null, isForward, errors, cancellationToken);
            }

            public ValueTask<IReadOnlyList<ChannelReservingRecord>> GetBackupHistoryAsync(VideoServerId serverId,
                IEnumerable<int> channelsIndices, TimeRange range, ErrorsContainer errors,
                CancellationToken cancellationToken)
            {
                // Range query: every record overlapping the range, always treated as forward.
                return GetBackupHistoryInternalAsync(serverId, channelsIndices, range.Start, range.End, true, errors, cancellationToken);
            }

            private async ValueTask<IReadOnlyList<ChannelReservingRecord>> GetBackupHistoryInternalAsync(VideoServerId serverId,
                IEnumerable<int> channelsIndices, DateTime start, DateTime? end, bool isForward,
                ErrorsContainer errors,
                CancellationToken cancellationToken)
            {
                var records = new List<ChannelReservingRecord>();
                // Channels still to be fetched. A channel leaves this list only when a cached
                // entry contains the start.
                var uncachedChannels = channelsIndices.Select(i => (uint)i).ToList();
                foreach (var channel in uncachedChannels.ToList())
                {
                    if (!_backupHistoryCache.TryGetValue(new VideoServerChannelId(serverId, channel), out var cachedRecords))
                    {
                        continue;
                    }

                    lock (cachedRecords)
                    {
                        IEnumerable<CachedRecords> actual;
                        if (end is not null)
                        {
                            // A range query accepts only entries whose coverage contains the whole
                            // requested range.
                            actual = cachedRecords.Where(r => r.Range.Contains(new TimeRange(start, end.Value)));
                        }
                        else
                        {
                            // A position query prefers entries containing the position. Otherwise
                            // it takes the nearest entry after the position (forward) or before it
                            // (backward), as ordered by start.
                            var actualArray = cachedRecords.Where(r => r.Range.Contains(start)).ToArray();
                            actual = actualArray.Any() ? actualArray :
                                isForward ? TakeAfter(start, cachedRecords, r => r.Range) : TakeBefore(start, cachedRecords, r => r.Range);
                        }

                        foreach (var cached in actual)
                        {
                            var range = cached.Range;
                            // Example: a cached entry covering 09:00–11:00 serves a position query
                            // at 10:00, so that channel is not fetched. A nearest entry after
                            // 12:00 only adds its records, and the channel is still fetched.
                            if (range.Contains(start))
                            {
                                uncachedChannels.Remove(channel);
                            }

                            var actualRecords = TrimCachedRecords(start, end, cached.Records, isForward);
                            records.AddRange(actualRecords);
                        }
                    }
                }

                if (uncachedChannels.Any())
                {
                    // One server request covers all channels still uncached. If it fails, only the
                    // cached records are returned.
                    var result = await GetBackupHistoryFromServerAsync();
                    if (result is not null)
                    {
                        var (range, history) = result.Value;
                        // An empty coverage range would add no knowledge, so it is neither cached
                        // nor trimmed.
                        if (range.IsEmpty() == false)
                        {
                            // Cached first, then trimmed to the request, so the cache keeps the
                            // full widened window while the caller gets only the relevant records.
                            SetCache(serverId, uncachedChannels, range, history);
                            var cached = TrimCachedRecords(start, end, history, isForward);
                            records.AddRange(cached);
                        }
                    }
                }

                return records;

                async Task<(TimeRange Range, SortedSet<ChannelReservingRecord> Records)?> GetBackupHistoryFromServerAsync()
                {
                    var reporter = new BackupChannelServiceReporter(errors);
                    if (end is not null)
                    {
                        var endValue = end.Value;
                        var rangeInterval = endValue - start;
                        var startValue = start;
                        // Short range queries are widened to whole days around them to serve
                        // nearby queries from cache. Example: 10:00–14:00 on day D becomes D−1
                        // 00:00:00 to D+1 23:59:59. Duration takes the absolute value, so a
                        // reversed range is treated the same way.
                        if (rangeInterval.Duration() < TimeSpan.FromDays(1))
                        {
                            startValue = startValue.Date.AddDays(-1);
                            endValue = endValue.Date.AddDays(2).AddSeconds(-1);
                        }

                        var range = new TimeRange(startValue, endValue);
                        var records = await _backupChannelService.TryGetBackupHistoryAsync(serverId, uncachedChannels, range, reporter, cancellationToken);
                        if (records is null)
                        {
                            return null;
                        }

                        // The widened range is returned even when no records came back, so
                        // SetCache marks the whole window as known and empty.
                        return (new TimeRange(startValue, endValue), records);
                    }
                    
                    // A null or empty answer caches nothing, so the next position query at the
                    // same place asks the server again.
                    var history = await _backupChannelService.TryGetBackupHistoryAsync(serverId, uncachedChannels, start, reporter, cancellationToken);
                    if (history is null || history.Count == 0)
                    {
                        return null;
                    }

                    // Coverage runs from the earliest record start to the latest record end,
                    // stretched to include the position. Example: position 12:00 with records
                    // 11:00–11:30 and 13:00–14:00 gives 11:00–14:00.
                    var min = history.Select(r => r.RangeOnReservedServer.Start).Append(start).Min();
                    var max = history.Select(r => r.RangeOnReservedServer.End).Append(start).Max();
                    return (new TimeRange(min, max), history);
                }
            }

            /// <summary>
            /// Получения информации о днях в которых есть резервные записи
            /// Использовать кэш при возможности
            /// </summary>
            public async ValueTask<IReadOnlyCollection<DateTime>> GetBackupHistoryDaysAsync(VideoServerId serverId,
                IEnumerable<int> channelsIndices, CancellationToken cancellationToken)
            {
                // Days from several channels are simply concatenated, so the same day can appear
                // more than once.
                var days = new List<DateTime>();
                var uncachedChannels = channelsIndices.Select(i => (uint)i).ToList();
                foreach (var channel in uncachedChannels.ToList())
                {
                    if (!_backupDaysOfHistoryCache.TryGetValue(new VideoServerChannelId(serverId, channel), out var cachedDays))
                    {
                        continue;
                    }

                    lock (cachedDays)
                    {
                        days.AddRange(cachedDays);
                    }

                    uncachedChannels.Remove(channel);
                }

                if (uncachedChannels.Any() == false)
                {
                    return days;
                }

                var reporter = new BackupChannelServiceReporterStub();
                var resultDays = await _backupChannelService.GetBackupHistoryDaysAsync(serverId, uncachedChannels, reporter, cancellationToken);
                // If the service returns null, only the cached days are returned and nothing is
                // cached.
                if (resultDays is null)
                {
                    return days;
                }

                // Caches the days before adding them to the result, so later calls for these
                // channels are served from memory.
                SetDaysCache(serverId, uncachedChannels, resultDays);
                days.AddRange(resultDays.SelectMany(item => item.Days));

                return days;
            }

            /// <summary>
            /// Возвращает кешированную информацию о записях
            /// Используется для "оптимистичного" получения данных
            /// Запускает фоновый процесс обновления кеша
            /// </summary>
            public bool TryGetRecordsSnapshot(VideoServerId serverId, IReadOnlyList<int> channelsIndices, TimeRange range, ErrorsContainer errorsContainer, out IReadOnlyList<ChannelReservingRecord> records)
            {
                // Never waits on the server and always returns true with whatever overlaps the
                // range in cache, clipped to it. Missing coverage starts a background refresh,
                // whose results reach callers through the cache and the RecordsChanged event.
                var actualRecords = new List<ChannelReservingRecord>();
                var uncachedChannels = channelsIndices.Select(i => (uint)i).ToList();
                var actualChannels = new List<uint>(uncachedChannels);
                foreach (var channel in uncachedChannels)
                {
                    if (!_backupHistoryCache.TryGetValue(new VideoServerChannelId(serverId, channel), out var cachedRecords))
                    {
                        continue;
                    }

                    lock (cachedRecords)
                    {
                        var actual = cachedRecords.Where(r => r.Range.Intersect(range));
                        foreach (var cached in actual)
                        {
                            actualRecords.AddRange(Trim(cached.Records, range));
                            // A channel counts as satisfied only when one entry covers the whole
                            // range. Partial overlap returns records but still triggers the
                            // refresh.
                            if (cached.Range.Contains(range))
                            {
                                actualChannels.Remove(channel);
                            }
                        }
                    }
                }

                if (actualChannels.Any())
                {
                    UpdateCacheInBackground();
                }

                records = actualRecords;
                return true;

                void UpdateCacheInBackground()
                {
                    try
                    {
                        // The refresh task is not awaited, and its result is discarded here.
                        Task.Run(UpdateCacheAsync, _lifeTime.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }

                async Task UpdateCacheAsync()
                {
                    // Requests every requested channel as a forward range query. Channels already
                    // fully covered are served from cache inside GetBackupHistoryInternalAsync and
                    // are not fetched.
                    await GetBackupHistoryInternalAsync(serverId, channelsIndices, range.Start, range.End, true,
                        errorsContainer, _lifeTime.Token);
                }
            }

            /// <summary>
            /// Возвращает кешированную информацию дней когда есть записи
            /// Используется для "оптимистичного" получения данных
            /// Запускает фоновый процесс обновления кеша
            /// </summary>
            public bool TryGetDaysListSnapshot(VideoServerId serverId, IReadOnlyList<int> channelsIndices, out IReadOnlyList<DateTime> days)
            {
                // Same optimistic pattern as TryGetRecordsSnapshot for day lists. A cached empty
                // set counts as answered, and refreshes arrive through DaysChanged.
                var actualDays = new List<DateTime>();
                var uncachedChannels = channelsIndices.Select(i => (uint)i).ToList();
                var actualChannels = new List<uint>(uncachedChannels);
                foreach (var channel in uncachedChannels)
                {
                    if (!_backupDaysOfHistoryCache.TryGetValue(new VideoServerChannelId(serverId, channel), out var cachedDays))
                    {
                        continue;
                    }

                    lock (cachedDays)
                    {
                        actualDays.AddRange(cachedDays);
                    }

                    actualChannels.Remove(channel);
                }

                if (actualChannels.Any())
                {
                    UpdateCacheInBackground();
                }

                days = actualDays;
                return true;

                void UpdateCacheInBackground()
                {
                    try
                    {
                        Task.Run(UpdateCacheAsync, _lifeTime.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }

                async Task UpdateCacheAsync()
                {
                    await GetBackupHistoryDaysAsync(serverId, channelsIndices, _lifeTime.Token);
                }
            }

            private void SetCache(VideoServerId serverId, IReadOnlyList<uint> channels, TimeRange range,
                SortedSet<ChannelReservingRecord> history)
            {
                // No records: each requested channel records the range as known and empty, merged
                // into an existing entry when the ranges compose. This path returns without
                // raising RecordsChanged.
                if (history.Count == 0)
                {
                    foreach (var channel in channels)
                    {
                        _backupHistoryCache.AddOrUpdate(new VideoServerChannelId(serverId, channel),
                            _ => new SortedSet<CachedRecords>(CachedRecords.ComparerByStart)
                            {
                                CachedRecords.Create(range)
                            },
                            (_, set) =>
                            {
                                lock (set)
                                {
                                    if (set.Any(r => r.TryComposeRange(range)) == false)
                                    {
                                        set.Add(CachedRecords.Create(range));
                                    }
                                }

                                return set;
                            });
                    }

                    return;
                }
                else
                {
                    // Each record is stored under its own reserved channel. It joins the first
                    // entry whose range composes with the union of the queried range and the
                    // record's range, or else starts a new entry. Requested channels with no
                    // records get no entry on this path.
                    foreach (var record in history)
                    {
                        _backupHistoryCache.AddOrUpdate(
                            new VideoServerChannelId(serverId, record.ReservedChannel.Index),
                            _ => new SortedSet<CachedRecords>(CachedRecords.ComparerByStart)
                                { CachedRecords.Create(Compose(range, history), record) },
                            (_, set) =>
                            {
                                lock (set)
                                {
                                    if (set.Any(r => r.TryAppend(range, record)) == false)
                                    {
                                        set.Add(CachedRecords.Create(Compose(range, history), record));
                                    }
                                }

                                return set;
                            });
                    }
                }

                // Listeners get all requested channels and the queried range, even channels that
                // received no records.
                RecordsChanged?.Invoke(serverId, channels.Select(i => (int)i).ToArray(), range);
            }

            private void SetDaysCache(VideoServerId serverId, IReadOnlyList<uint> channels,
                IReadOnlyList<DaysOfChannelHistory> days)
            {
                if (days.Count == 0)
                {
                    foreach (var channel in channels)
                    {
                        // TryAdd keeps any days already cached. Otherwise the empty set marks the
                        // channel as queried with no days. This path returns without raising
                        // DaysChanged.
                        _backupDaysOfHistoryCache.TryAdd(new VideoServerChannelId(serverId, channel),
                            new SortedSet<DateTime>());
                    }

                    return;
                }
                else
                {
                    foreach (var item in days)
                    {
                        // Stored under the channel id reported by the service. New days are merged
                        // into an existing set under its lock.
                        _backupDaysOfHistoryCache.AddOrUpdate(item.Channel, new SortedSet<DateTime>(item.Days),
                            (_, set) =>
                            {
                                lock (set)
                                {
                                    foreach (var day in item.Days)
                                    {
                                        set.Add(day);
                                    }
                                }

                                return set;
                            });
                    }
                }

                DaysChanged?.Invoke(serverId, channels.Select(i => (int)i).ToArray());
            }

            private static IEnumerable<T> TakeAfter<T>(DateTime position, SortedSet<T> records, Func<T, TimeRange> getRange)
            {
                // Relies on ordering by start: skips ranges ending at or before the position and
                // takes the first one left. Example: 09:00–10:00, 11:00–11:30 and 13:00–14:00 with
                // position 12:00 yields 13:00–14:00.
                return records.SkipWhile(r => getRange(r).End <= position).Take(1);
            }

            private static IEnumerable<T> TakeBefore<T>(DateTime position, SortedSet<T> records, Func<T, TimeRange> getRange)
            {
                // The last range starting before the position. Example: starts 09:00, 11:00 and
                // 13:00 with position 12:00 yield the 11:00 one.
                return records.TakeWhile(r => getRange(r).Start < position).Reverse().Take(1);
            }

            private static IEnumerable<ChannelReservingRecord> Trim(IEnumerable<ChannelReservingRecord> records, TimeRange range)
            {
                // Relies on ordering by start to skip records ending before the range and stop at
                // the first record starting after it.
                records = records.SkipWhile(r => r.RangeOnReservedServer.End <= range.Start);
                records = records.TakeWhile(r => r.RangeOnReservedServer.Start < range.End);
                foreach (var record in records)
                {
                    if (range.Contains(record.RangeOnReservedServer))
                    {
                        yield return record;
                        continue;
                    }

                    // A record sticking out of the range is returned as a copy clipped to it.
                    // Example: range 10:00–12:00 and record 11:30–12:30 give 11:30–12:00.
                    var newRange = new TimeRange(
                        (new[] { range.Start, record.RangeOnReservedServer.Start }).Max(),
                        (new[] { range.End, record.RangeOnReservedServer.End }).Min());

                    yield return record with
                    {
                        RangeOnReservedServer = newRange
                    };
                }
            }

            private static IEnumerable<ChannelReservingRecord> TrimCachedRecords(DateTime start, DateTime? end,
                SortedSet<ChannelReservingRecord> records, bool isForward)
            {
                // For a range, every record overlapping it. For a position, one record after it or
                // before it, depending on the direction.
                if (end is not null)
                {
                    return records.Where(r => r.RangeOnReservedServer.Intersect(new TimeRange(start, end.Value)));
                }

                return isForward
                    ? TakeAfter(start, records, r => r.RangeOnReservedServer)
                    : TakeBefore(start, records, r => r.RangeOnReservedServer);
            }

            private static TimeRange Compose(TimeRange original, ICollection<ChannelReservingRecord> history)
            {
                // Builds a range from the latest record start to the latest record end. It is
                // merged into the queried range when TryComposeWith succeeds; otherwise the
                // queried range is used alone.
                var start = history.Max(item => item.RangeOnReservedServer.Start);
                var end = history.Max(item => item.RangeOnReservedServer.End);
                var range = new TimeRange(start, end);
                if (original.TryComposeWith(range, out var result))
                {
                    original = result;
                }

                return original;
            }

            /// <summary>
            /// Fired when list of days list has been changed
            /// </summary>
            public event Action<VideoServerId, IReadOnlyList<int>>? DaysChanged;

            /// <summary>
            /// Fired when list of archive records has been changed
            /// </summary>
            public event Action<VideoServerId, IReadOnlyList<int>, TimeRange>? RecordsChanged;

            /// <summary>
            /// A cache entry: Range is the span whose records are known, and Records are those
            /// found in it. Range grows as later queries are merged in.
            /// </summary>
            private sealed record CachedRecords
            {
                /// <summary>
                /// The sorted set treats entries with the same coverage start as the same item, so
                /// adding a second such entry has no effect.
                /// </summary>
                public static IComparer<CachedRecords> ComparerByStart { get; } =
                    Comparer<CachedRecords>.Create((x, y) => x.Range.Start.CompareTo(y.Range.Start));

                public SortedSet<ChannelReservingRecord> Records { get; init; }
                public TimeRange Range { get; private set; }

                public CachedRecords(TimeRange Range, SortedSet<ChannelReservingRecord> Records)
                {
                    this.Records = Records;
                    this.Range = Range;
                }

                public static CachedRecords Create(TimeRange range, ChannelReservingRecord record)
                {
                    return new CachedRecords(range, new SortedSet<ChannelReservingRecord>(new ComparerByStartTime()) { record });
                }

                public static CachedRecords Create(TimeRange range)
                {
                    return new CachedRecords(range, new SortedSet<ChannelReservingRecord>(new ComparerByStartTime()));
                }

                /// <summary>
                /// Widens the queried range to include the record, then tries to merge it into this
                /// entry's coverage. The record is added and the coverage extended only if they
                /// compose.
                /// </summary>
                public bool TryAppend(TimeRange range, ChannelReservingRecord record)
                {
                    var newRange = new TimeRange(
                        (new[] { range.Start, record.RangeOnReservedServer.Start }).Min(),
                        (new[] { range.End, record.RangeOnReservedServer.End }).Max());
                    if (!Range.TryComposeWith(newRange, out var result))
                    {
                        return false;
                    }
                    
                    Records.Add(record);
                    Range = result;
                    return true;
                }

                /// <summary>
                /// Extends coverage with an empty-result range when the two compose, without adding
                /// records.
                /// </summary>
                public bool TryComposeRange(TimeRange range)
                {
                    if (!Range.TryComposeWith(range, out var result)) 
                    {
                        return false;
                    }
                    
                    Range = result;
                    return true;
                }
            }

            /// <summary>
            /// Orders records by reserved-server start. Two records with the same start count as
            /// equal, so a set keeps only the first one. Nulls sort before any record.
            /// </summary>
            private sealed class ComparerByStartTime : IComparer<ChannelReservingRecord>
            {
                public int Compare(ChannelReservingRecord? x, ChannelReservingRecord? y)
                {
                    if (ReferenceEquals(x, y))
                        return 0;

                    if (ReferenceEquals(null, y))
                        return 1;

                    if (ReferenceEquals(null, x))
                        return -1;

                    return x.RangeOnReservedServer.Start.CompareTo(y.RangeOnReservedServer.Start);
                }
            }
        }
        
        /// <summary>
        /// One source of frames: the original, or one reserved channel served from a backup
        /// channel. Offset converts reserved-server time to backup-server time, and
        /// RangeOnBackupServer bounds positions on the backup.
        /// </summary>
        private sealed record Segment(int ReservedChannel, int BackupChannel, IArchiveInteractionInternal Interaction, TimeSpan Offset, TimeRange RangeOnBackupServer)
        {
            public static Segment Create(IArchiveInteractionInternal original)
            {
                // The original has channel −1 (accepts every channel unchanged), no offset and an
                // unbounded range.
                return new Segment(-1, -1, original, TimeSpan.Zero, new TimeRange(DateTime.MinValue, DateTime.MaxValue));
            }

            public static Segment Create(ChannelReservingRecord record, IArchiveInteractionInternal backupServer)
            {
                // Offset is the backup copy's start minus the reserved record's start. Example:
                // reserved start 10:00:00 and backup start 10:00:05 give Offset +5 s.
                return new Segment((int)record.ReservedChannel.Index, (int)record.BackupChannel.Index, backupServer, record.RangeOnBackupServer.Start - record.RangeOnReservedServer.Start, record.RangeOnBackupServer);
            }

            /// <summary>
            /// Example with Offset +5 s and backup range 10:00:05–10:10:05: 10:00:30 becomes
            /// 10:00:35; 09:59:00 becomes 09:59:05 and is clamped to 10:00:05.
            /// </summary>
            public DateTime AdjustPosition(DateTime position)
            {
                position += Offset;
                if (position < RangeOnBackupServer.Start)
                {
                    return RangeOnBackupServer.Start;
                }
                if (position > RangeOnBackupServer.End)
                {
                    return RangeOnBackupServer.End;
                }
                return position;
            }

            /// <summary>
            /// The original accepts every channel and keeps its number. A backup segment accepts
            /// only its own reserved channel and returns its backup channel. Any other channel gets
            /// −1 and false.
            /// </summary>
            public bool TryTranslate(int reservedChannel, out int backupChannel)
            {
                if (ReservedChannel < 0)
                {
                    backupChannel = reservedChannel;
                    return true;
                }
                if (ReservedChannel == reservedChannel)
                {
                    backupChannel = BackupChannel;
                    return true;
                }

                backupChannel = -1;
                return false;
            }

            /// <summary>
            /// Takes a reserved-server time and checks it against the backup range after adding the
            /// offset.
            /// </summary>
            public bool Contains(DateTime position)
            {
                return RangeOnBackupServer.Contains(position + Offset);
            }

            internal string ToDebugString()
            {
                // Backup segments show reserved channel, backup host, backup channel and range;
                // the original shows only its host.
                if (ReservedChannel >= 0)
                {
                    return $"{ReservedChannel}->{Interaction.Marker.Host}[{BackupChannel}] {RangeOnBackupServer}";
                }

                return Interaction.Marker.Host;
            }
        }
    }
}
