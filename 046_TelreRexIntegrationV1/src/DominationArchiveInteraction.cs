/*
 * Turns an archive subscription into per-channel message queues that a player reads, and sends
 * every playback change back to the server. The subscription's media events convert packets into
 * video, audio, depth or preview messages and enqueue them only for enabled channels, meaning IDs
 * that have a queue in _channels. Readers peek, take or wait for messages, and any head message
 * whose sequence ID fails _subSettings.Verify is discarded on the way. Seek, play, pause, channel,
 * audio, delta, skip and alarm changes all edit the one shared _subSettings under _subLocker and
 * send it with ApplyPlaybackSettingsAsync. _dataStreamControl is told of each enqueue and dequeue,
 * and _newFrameEvent wakes waiting readers on new data, stop, disconnect and dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Archive;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Exceptions;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;
using TelreRex.UICommon;

namespace TelreRex.IntegrationV1
{
    public sealed class DominationArchiveInteraction : NotifyObject, IArchiveInteractionInternal
    {
        /// <summary>
        /// Window around the server's current time inside which a seek also flushes server storage.
        /// Position 3 minutes behind server time gives diff = 3 min, which is under 5 and above -5,
        /// so it flushes. 10 minutes behind gives no flush. 7 minutes ahead (diff = -7 min) flushes
        /// only when IsFlushStorageProtected is true for the server version.
        /// </summary>
        private static readonly TimeSpan FlushThreshold = TimeSpan.FromMinutes(5);

        private readonly TelreRexArchiveSubscription _subscription;
        private readonly PlaybackSettings _subSettings;
        private readonly ServerRecordsSource _serverRecordsSource;
        /// <summary>
        /// Records the channel IDs for which a preview image was queued; it is written by
        /// Subscription_NewPreviewMessage.
        /// </summary>
        private readonly ConcurrentDictionary<int, bool> _receivedPreviews = new ConcurrentDictionary<int, bool>();
        private readonly DataStreamControl _dataStreamControl;
        /// <summary>
        /// Guards every read and write of _subSettings. It is also handed to DataStreamControl, so
        /// that object works under the same lock.
        /// </summary>
        private readonly object _subLocker = new object();
        /// <summary>
        /// Set by Enqueue, by a subscription stop change, by disconnect and by Dispose.
        /// TryPeekFrameAsync resets it before each wait, and ClearChannelsQueues resets it after
        /// draining.
        /// </summary>
        private readonly ManualResetEventSlim _newFrameEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// A key being present means the channel is enabled. Packets for absent keys are dropped,
        /// and IsPlayRecord in the settings is derived from key presence.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentQueue<ChannelMessage>> _channels =
            new ConcurrentDictionary<int, ConcurrentQueue<ChannelMessage>>();

        public event EventHandler Disconnected;
        /// <summary>
        /// Forwards handlers straight to the subscription's own event; nothing is stored here.
        /// </summary>
        public event EventHandler EndOfRecording
        {
            add => _subscription.EndOfRecording += value;
            remove => _subscription.EndOfRecording -= value;
        }

        /// <summary>
        /// Counts a lost connection as stopped, so readers give up waiting in either case.
        /// </summary>
        public bool IsStopped => _subscription.IsStopped || !_subscription.IsConnected;

        public FrameSourceStatistic Statistic { get; } = new FrameSourceStatistic();

        public bool ReceivePreviews { get; set; }

        public IRecordsSource ServerRecordsSource => _serverRecordsSource;

        public Marker Marker { get; }
        public IServerId ServerId { get; }
        /// <summary>
        /// Direction saved when a seek happens while paused, and restored by ContinueAsync from the
        /// Stop that the seek sent.
        /// </summary>
        private ArchivePlayDirection _directionBeforeStop;
        private readonly ChannelsRecordsSources _recordsSources;
        /// <summary>
        /// Set by Pause and the one-frame play methods, cleared by the continuous play methods and
        /// ContinueAsync. SetPositionAsync reads it to decide whether to send Stop.
        /// </summary>
        private bool _isPaused = false;

        private int _skipSeconds;
        private bool _withDelta = true;
        private bool _isAlarmPlaying;

        /// <summary>
        /// Change notifications for this property are routed by the OnPropertyChanged override to
        /// FramesSkipSecondsAsync.
        /// </summary>
        public int SkipSeconds
        {
            get => _skipSeconds;
            set => SetProperty(ref _skipSeconds, value);
        }

        /// <summary>
        /// True matches the constructor's default AllChannelsAllFrames speed; OnPropertyChanged
        /// routes changes to DeltaFramesModeAsync.
        /// </summary>
        public bool WithDelta
        {
            get => _withDelta;
            set => SetProperty(ref _withDelta, value);
        }

        /// <summary>
        /// OnPropertyChanged routes changes to SetAlarmPlayingAsync, which applies the alarm flag
        /// only to enabled channels.
        /// </summary>
        public bool IsAlarmPlaying
        {
            get => _isAlarmPlaying;
            set => SetProperty(ref _isAlarmPlaying, value);
        }
        /// <summary>
        /// Decided solely by the archive server's version.
        /// </summary>
        public bool CanAlarmPlaying => TelreRexServerFeatures.IsAlarmMaskSupported(_subscription.Archive.Server.Version);

        private ExceptionsTranslator ExceptionsTranslator { get; }

        /// <summary>
        /// _subSettings is created before the event handlers are attached, because the handlers
        /// call Verify on it.
        /// </summary>
        public DominationArchiveInteraction(TelreRexArchiveSubscription subscription, Marker marker, VideoServerId videoServerId)
        {
            _subscription = subscription ?? throw new ArgumentNullException(nameof(subscription));
            Marker = marker ?? throw new ArgumentNullException(nameof(marker));
            ServerId = videoServerId;

            Statistic.NextFrameSource = Marker.ToString();

            _subSettings = _subscription.CreatePlaybackSettings();
            _subSettings.Speed = PlaybackSettings.StreamSpeed.AllChannelsAllFrames;
            _subscription.NewMedia += Subscription_NewMessage;
            _subscription.NewPreviewMedia += Subscription_NewPreviewMessage;
            _subscription.Disconnected += Subscription_Disconnected;
            _subscription.PropertyChanged += SubscriptionOnPropertyChanged;

            _dataStreamControl = new DataStreamControl(_subscription, _subLocker);

            _serverRecordsSource = new ServerRecordsSource(_subscription.Records, marker);

            // Each per-channel records source reads the same subscription Records as the
            // server-wide source.
            _recordsSources = new ChannelsRecordsSources((channelID, a, errorsContainer, onDispose) =>
                new CamRecordsSource(_subscription.Records, channelID, a, errorsContainer, onDispose));

            ExceptionsTranslator = new ExceptionsTranslator(Marker);
        }

        /// <summary>
        /// Runs fire-and-forget from the seek methods. The difference is server time (Time +
        /// TimeOffset) minus the requested position, so positive means the position is in the past.
        /// Every exception is swallowed because no caller observes this task.
        /// </summary>
        private async Task CheckPositionAndFlushAsync(DateTime position, CancellationToken cancellationToken)
        {
            try
            {
                TelreRexServer archiveServer = _subscription.Archive.Server;
                bool isFlushStorageProtected = TelreRexServerFeatures.IsFlushStorageProtected(archiveServer.Version);
                DateTime currentPosition = archiveServer.Time + archiveServer.TimeOffset;
                TimeSpan diff = currentPosition.Subtract(position);
                if (diff < FlushThreshold && (diff > FlushThreshold.Negate() || isFlushStorageProtected))
                {
                    await archiveServer.FlushStorageAsync(cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Throws ArgumentNullException on null, otherwise answers with the current settings'
        /// Verify of the message's SequenceID.
        /// </summary>
        public bool IsFrameValid(ChannelMessage channelMessage)
        {
            if (channelMessage == null)
            {
                throw new ArgumentNullException(nameof(channelMessage));
            }

            return _subSettings.Verify(channelMessage.SequenceID);
        }

        /// <summary>
        /// Every dequeue that goes through here is reported to _dataStreamControl, keeping its view
        /// of queued data in step with the queues.
        /// </summary>
        private bool TryDequeue(ConcurrentQueue<ChannelMessage> queue, [NotNullWhen(true)] out ChannelMessage image)
        {
            if (queue.TryDequeue(out image))
            {
                _dataStreamControl.OnDequeue(image);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when the channel is not in the settings' channel list.
        /// </summary>
        public bool IsRequestingAudio(int channelID)
        {
            lock (_subLocker)
            {
                ArchiveChannel archiveChannel = _subSettings.Channels.FirstOrDefault(c => c.ChannelID == channelID);
                return archiveChannel?.IsPlayAudio ?? false;
            }
        }

        /// <summary>
        /// Cancellation passes through unchanged, a control-permission refusal becomes
        /// FlushStoragePermissionException, and any other error is translated.
        /// </summary>
        public async Task FlushStorageAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _subscription.Archive.Server.FlushStorageAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Messaging.ControlPermissionException)
            {
                throw new FlushStoragePermissionException(Marker);
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if channelID is not in the settings. ForceRewind
        /// and ReceivePreviews are cleared so that flags left by a seek are not resent with an
        /// audio change. The apply task is started under the lock, and the caller awaits it after
        /// the lock is released.
        /// </summary>
        public Task SetAudioModeAsync(int channelID, bool value, CancellationToken cancellationToken)
        {
            lock (_subLocker)
            {
                ArchiveChannel archiveChannel = _subSettings.Channels.First(ch => ch.ChannelID == channelID);
                archiveChannel.IsPlayAudio = value;
                _subSettings.ForceRewind = false;
                _subSettings.ReceivePreviews = false;

                return _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
            }
        }

        /// <summary>
        /// Only a true value changes the channel's mode. With false, the settings are resent as
        /// they are.
        /// </summary>
        public Task SetAnalyticsPlayModeAsync(int channelID, bool value, CancellationToken cancellationToken)
        {
            lock (_subLocker)
            {
                ArchiveChannel archiveChannel = _subSettings.Channels.First(ch => ch.ChannelID == channelID);
                if (value)
                {
                    archiveChannel.AnalyticsPlayMode = AnalyticsPlayMode.MessagesWithFrames;
                }

                return _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
            }
        }

        /// <summary>
        /// Picks the earliest head timestamp across the listed channels when going forward, or the
        /// latest when going backward. For heads at 10:00:01 on channel 1 and 10:00:03 on channel
        /// 2, forward gives 10:00:01 and backward gives 10:00:03. Unknown or empty channels are
        /// skipped, and heads that fail Verify are removed along the way.
        /// </summary>
        public bool TryGetNextFrameTime(IReadOnlyList<int> channelsIds, bool forward, out DateTime nextFrameTime)
        {
            ChannelMessage message = null;
            foreach (int channelID in channelsIds)
            {
                if (_channels.TryGetValue(channelID, out ConcurrentQueue<ChannelMessage> channelQueue))
                {
                    ChannelMessage firstMessage;
                    bool hasCandidate = false;
                    while (true)
                    {
                        if (!channelQueue.TryPeek(out firstMessage))
                        {
                            break;
                        }

                        // A CheckOutdatedFrames marker at the head stops the scan of this queue.
                        // The channel's candidate becomes the first real frame behind it, without
                        // checking its sequence, and is compared by timestamp with what earlier
                        // channels produced. With no frame behind it the channel has no candidate.
                        if (firstMessage.MessageType == ChannelMessageType.OutdateStateChecking)
                        {
                            firstMessage = channelQueue.FirstOrDefault(p => p.MessageType != ChannelMessageType.OutdateStateChecking);
                            hasCandidate = firstMessage != null;
                            break;
                        }

                        // Verify runs under the lock because a seek on another thread can replace
                        // the settings mid-scan. After DropOutdated the loop peeks again at
                        // whatever is now at the head.
                        lock (_subLocker)
                        {
                            if (!_subSettings.Verify(firstMessage.SequenceID))
                            {
                                DropOutdated(channelQueue);
                                continue;
                            }

                            hasCandidate = true;
                            break;
                        }
                    }

                    if (!hasCandidate)
                    {
                        continue;
                    }

                    if (message == null)
                    {
                        message = firstMessage;
                    }
                    else
                    {
                        if (forward)
                        {
                            if (firstMessage.Timestamp < message.Timestamp)
                            {
                                message = firstMessage;
                            }
                        }
                        else
                        {
                            if (firstMessage.Timestamp > message.Timestamp)
                            {
                                message = firstMessage;
                            }
                        }
                    }
                }
            }

            // Statistic.NextFrameTime is updated on both outcomes, so a failed lookup shows
            // default there.
            if (message == null)
            {
                nextFrameTime = default;
                Statistic.NextFrameTime = nextFrameTime;
                return false;
            }

            nextFrameTime = message.Timestamp;
            Statistic.NextFrameTime = nextFrameTime;
            return true;
        }

        /// <summary>
        /// Returns the head without removing it; a check-outdated marker is returned as it is.
        /// Failing heads are dropped until a verified message is found, and null is returned for a
        /// disabled channel or an empty queue. GuardOverflow runs after every call, whatever the
        /// outcome.
        /// </summary>
        public ChannelMessage TryPeekFrame(int channelID)
        {
            try
            {
                while (true)
                {
                    if (!_channels.TryGetValue(channelID, out ConcurrentQueue<ChannelMessage> channelQueue))
                    {
                        break;
                    }

                    if (!channelQueue.TryPeek(out ChannelMessage message))
                    {
                        break;
                    }

                    if (message.MessageType == ChannelMessageType.OutdateStateChecking)
                    {
                        return message;
                    }

                    lock (_subLocker)
                    {
                        if (_subSettings.Verify(message.SequenceID))
                        {
                            return message;
                        }

                        DropOutdated(channelQueue);
                    }
                }

                return null;
            }
            finally
            {
                _dataStreamControl.GuardOverflow();
            }
        }

        /// <summary>
        /// Completes synchronously. A dequeued message that fails Verify is already gone, and
        /// DropOutdated then removes any failing messages behind it before the loop tries again.
        /// </summary>
        public Task<ChannelMessage> TryTakeFrameAsync(int channelID, CancellationToken cancellationToken)
        {
            try
            {
                while (true)
                {
                    if (!_channels.TryGetValue(channelID, out ConcurrentQueue<ChannelMessage> channelQueue))
                    {
                        break;
                    }
                    if (!TryDequeue(channelQueue, out ChannelMessage message))
                    {
                        break;
                    }

                    if (message.MessageType == ChannelMessageType.OutdateStateChecking)
                    {
                        return Task.FromResult(message);
                    }

                    lock (_subLocker)
                    {
                        if (_subSettings.Verify(message.SequenceID))
                        {
                            return Task.FromResult(message);
                        }

                        DropOutdated(channelQueue);
                    }
                }

                return Task.FromResult((ChannelMessage)null);
            }
            finally
            {
                _dataStreamControl.GuardOverflow();
            }
        }

        /// <summary>
        /// Outer loop re-reads the channel's queue after a drop, so a channel disabled meanwhile
        /// returns null. Inner loop waits for data until timeout, stop or cancellation.
        /// Cancellation surfacing as OperationCanceledException gives null instead of an exception.
        /// </summary>
        public async Task<ChannelMessage> TryPeekFrameAsync(int channelID, TimeSpan timeout, CancellationToken cancellationToken)
        {
            try
            {
                while (true)
                {
                    if (!_channels.TryGetValue(channelID, out ConcurrentQueue<ChannelMessage> channelQueue))
                    {
                        return null;
                    }

                    while (true)
                    {
                        if (channelQueue.TryPeek(out ChannelMessage message))
                        {
                            if (message.MessageType == ChannelMessageType.OutdateStateChecking)
                            {
                                return message;
                            }

                            lock (_subLocker)
                            {
                                if (_subSettings.Verify(message.SequenceID))
                                {
                                    return message;
                                }

                                DropOutdated(channelQueue);
                            }

                            break;
                        }

                        // Returns null at once when nothing more is expected to arrive:
                        // disconnected, stopped, paused, or when _dataStreamControl reports enough
                        // data.
                        if (!_subscription.IsConnected || _subscription.IsStopped || _subscription.IsPaused || _dataStreamControl.IsDataEnough)
                        {
                            return null;
                        }
                        if (timeout <= TimeSpan.Zero || IsStopped)
                        {
                            return null;
                        }

                        // Reset before waiting, so only a signal raised from here on ends the
                        // wait. The remaining timeout shrinks by the time waited: with 500 ms, a
                        // wake after 200 ms leaves 300 ms, and once it reaches zero or less the
                        // method returns null.
                        _newFrameEvent.Reset();
                        var sw = Stopwatch.StartNew();
                        await _newFrameEvent.WaitHandle.AsTask(timeout, cancellationToken).ConfigureAwait(false);
                        timeout = timeout.Subtract(sw.Elapsed);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            finally
            {
                _dataStreamControl.GuardOverflow();
            }
        }

        #region Subscription events

        /// <summary>
        /// Only images for enabled channels whose PlayerSequenceID passes Verify are queued,
        /// retyped as Preview messages. Other packet types are ignored.
        /// </summary>
        private void Subscription_NewPreviewMessage(object sender, MediaPacket mediaPacket)
        {
            int channelID = mediaPacket.ChannelID;
            if (!_channels.TryGetValue(channelID, out ConcurrentQueue<ChannelMessage> queue))
            {
                return;
            }

            if (_subSettings.Verify(mediaPacket.PlayerSequenceID))
            {
                if (mediaPacket is TelreRexImage image)
                {
                    _receivedPreviews.AddOrUpdate(image.ChannelID, true, (key, value) => true);
                    VideoMessage videoMessage = image.ToVideoMessage(Marker);
                    videoMessage.MessageType = ChannelMessageType.Preview;

                    Enqueue(queue, videoMessage);
                }
            }
        }

        /// <summary>
        /// Images become video messages and audio becomes audio messages. Of analytics packets,
        /// only DepthMapOneFrame is queued, carrying the depth image; any other event or packet
        /// type is dropped. A disabled channel returns early and skips GuardOverflow.
        /// </summary>
        private void Subscription_NewMessage(object sender, MediaPacket mediaPacket)
        {
            int channelID = mediaPacket.ChannelID;
            if (!_channels.TryGetValue(channelID, out ConcurrentQueue<ChannelMessage> queue))
            {
                return;
            }

            if (_subSettings.Verify(mediaPacket.PlayerSequenceID))
            {
                switch (mediaPacket)
                {
                    case TelreRexImage image:
                        Enqueue(queue, image.ToVideoMessage(Marker));
                        break;
                    case TelreRexAudio audio:
                        Enqueue(queue, audio.ToAudioMessage(Marker));
                        break;
                    case VideoAnalyticsPacket analytics:
                        switch (analytics.EventType)
                        {
                            case AnalyticsEventType.DepthMapOneFrame:
                                // For this event type ExtraData is cast directly, so any other
                                // type there would throw InvalidCastException on the
                                // subscription's event thread.
                                DepthData depth = (DepthData)analytics.ExtraData;
                                Enqueue(queue, analytics.ToVideoAnalytycsMessage(Marker, Play.Decoding.ImageCodecType.TelreRexDepthPicture, depth.DepthImage));
                                break;
                        }

                        break;
                }
            }

            _dataStreamControl.GuardOverflow();
        }
        #endregion

        #region Control methods for channel queue - _channels
        /// <summary>
        /// The count is updated before the message becomes visible, and the event is set after it
        /// is queued, so a woken reader finds the message already there.
        /// </summary>
        private void Enqueue(ConcurrentQueue<ChannelMessage> queue, ChannelMessage image)
        {
            _dataStreamControl.OnEnqueue(image);
            queue.Enqueue(image);
            _newFrameEvent.Set();
        }

        /// <summary>
        /// Removes head messages while they fail Verify, stopping at the first that passes or when
        /// the queue is empty. The shown callers hold _subLocker while calling it.
        /// </summary>
        private void DropOutdated(ConcurrentQueue<ChannelMessage> queue)
        {
            while (true)
            {
                if (!queue.TryPeek(out ChannelMessage message))
                {
                    break;
                }

                if (_subSettings.Verify(message.SequenceID))
                {
                    break;
                }

                TryDequeue(queue, out _);
            }
        }
        #endregion

        /// <summary>
        /// Being async void, it cannot return an exception from the server calls to whoever changed
        /// the property. Names without a case, such as IsStopped, only go to the base notification.
        /// </summary>
        protected override async void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(WithDelta):
                    await DeltaFramesModeAsync(WithDelta, CancellationToken.None).ConfigureAwait(false);
                    break;
                case nameof(SkipSeconds):
                    await FramesSkipSecondsAsync(SkipSeconds, CancellationToken.None).ConfigureAwait(false);
                    break;
                case nameof(IsAlarmPlaying):
                    await SetAlarmPlayingAsync(IsAlarmPlaying, CancellationToken.None).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// The settings are changed and the apply call is started inside the lock. The await
        /// happens outside, because C# does not allow await within a lock statement.
        /// </summary>
        private async Task FramesSkipSecondsAsync(int skipSeconds, CancellationToken cancellationToken)
        {
            try
            {
                Task task;
                lock (_subLocker)
                {
                    _subSettings.SkipSecondsCount = skipSeconds;
                    _subSettings.ForceRewind = false;
                    _subSettings.ReceivePreviews = false;
                    task = _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
                }
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        /// <summary>
        /// True requests every frame on all channels; false requests key frames only.
        /// </summary>
        private async Task DeltaFramesModeAsync(bool withDelta, CancellationToken cancellationToken)
        {
            try
            {
                Task task;
                lock (_subLocker)
                {
                    _subSettings.Speed = withDelta ? PlaybackSettings.StreamSpeed.AllChannelsAllFrames : PlaybackSettings.StreamSpeed.AllChannelsOnlyKeyFrames;
                    _subSettings.ForceRewind = false;
                    _subSettings.ReceivePreviews = false;
                    task = _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
                }
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        /// <summary>
        /// For channels 1 and 2 in the settings with only 1 enabled and isAlarm true, channel 1
        /// gets record and alarm while channel 2 gets neither. ForceRewind and ReceivePreviews keep
        /// whatever values they last had.
        /// </summary>
        private async Task SetAlarmPlayingAsync(bool isAlarm, CancellationToken cancellationToken)
        {
            try
            {
                Task task;
                lock (_subLocker)
                {
                    foreach (ArchiveChannel archiveChannel in _subSettings.Channels)
                    {
                        bool isRecord = _channels.ContainsKey(archiveChannel.ChannelID);
                        archiveChannel.IsPlayRecord = isRecord;
                        archiveChannel.IsPlayAlarm = isRecord && isAlarm;
                    }

                    task = _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
                }
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        public IRecordsSource GetRecordsSourceFor(Marker marker, ErrorsContainer errorsContainer) => _recordsSources.GetRecordsSourceFor(marker, errorsContainer);

        /// <summary>
        /// Starts the flush check in the background without awaiting it. When paused, the current
        /// direction is saved and Stop is sent, so the seek shows a position without resuming
        /// playback. Previews are requested only for a stopped seek and only when ReceivePreviews
        /// is set.
        /// </summary>
        public async Task SetPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            _ = Task.Run(() => CheckPositionAndFlushAsync(position, cancellationToken), cancellationToken);
            try
            {
                Task task;
                lock (_subLocker)
                {
                    _subSettings.Position = position;
                    _subSettings.ForceRewind = true;

                    if (_isPaused)
                    {
                        _directionBeforeStop = _subSettings.Direction;
                        _subSettings.Direction = ArchivePlayDirection.Stop;
                    }

                    _subSettings.ReceivePreviews = _subSettings.Direction == ArchivePlayDirection.Stop && ReceivePreviews;

                    task = _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
                }
                // _dataStreamControl is resumed as soon as the seek is sent, before the server
                // confirms it.
                _dataStreamControl.Continue();
                await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        /// <summary>
        /// Clears _isPaused and plays forward from the position.
        /// </summary>
        public Task PlayFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            _isPaused = false;
            return PlayFromPositionInternalAsync(ArchivePlayDirection.Forward, position, cancellationToken);
        }

        public Task PlayBackFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            _isPaused = false;
            return PlayFromPositionInternalAsync(ArchivePlayDirection.Backward, position, cancellationToken);
        }

        /// <summary>
        /// Same forward seek, but _isPaused is set, so a later SetPositionAsync sends Stop and
        /// saves the direction.
        /// </summary>
        public Task PlayOneFrameFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            _isPaused = true;
            return PlayFromPositionInternalAsync(ArchivePlayDirection.Forward, position, cancellationToken);
        }

        public Task PlayOneFrameBackFromPositionAsync(DateTime position, CancellationToken cancellationToken)
        {
            _isPaused = true;
            return PlayFromPositionInternalAsync(ArchivePlayDirection.Backward, position, cancellationToken);
        }

        /// <summary>
        /// Unlike SetPositionAsync, the direction is always sent as given and previews are always
        /// off.
        /// </summary>
        private async Task PlayFromPositionInternalAsync(ArchivePlayDirection direction, DateTime position, CancellationToken cancellationToken)
        {
            _ = Task.Run(() => CheckPositionAndFlushAsync(position, cancellationToken), cancellationToken);
            try
            {
                Task task;
                lock (_subLocker)
                {
                    _subSettings.Position = position;
                    _subSettings.ForceRewind = true;
                    _subSettings.ReceivePreviews = false;
                    _subSettings.Direction = direction;
                    task = _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
                }
                _dataStreamControl.Continue();
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        /// <summary>
        /// Only a null connectionInfo throws. Every connection failure is mapped to a report kind,
        /// and cancellation is reported as not responding.
        /// </summary>
        public async Task<IConnectionReport> ConnectAsync(ArchiveConnectionInfo connectionInfo, CancellationToken cancellationToken)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException(nameof(connectionInfo));
            }

            IConnectionReportFactory factory = connectionInfo.ConnectionReportFactory;
            try
            {
                await _subscription.ConnectAsync(cancellationToken).ConfigureAwait(false);
                return factory.CreateSuccess();
            }
            catch (OperationCanceledException)
            {
                return factory.CreateNotResponding();
            }
            catch (UnauthorizedAccessException)
            {
                return factory.CreateInvalidCredential();
            }
            catch (System.Net.Sockets.SocketException)
            {
                return factory.CreateUnavailable();
            }
            catch (ConnectionLimitException)
            {
                return factory.CreateConnectionLimit();
            }
            catch (Exception e)
            {
                return factory.CreateUnknownError(e);
            }
        }

        /// <summary>
        /// Returns false without contacting the server when the channel already had a queue.
        /// </summary>
        public async Task<bool> EnableChannelAsync(int channelID, CancellationToken cancellationToken)
        {
            if (!SetChannelEnabled(channelID))
            {
                return false;
            }

            await ApplyChannelsSubSettingsAsync(cancellationToken);
            return true;
        }

        /// <summary>
        /// added becomes true only when the add factory ran. An existing queue is kept, together
        /// with its messages.
        /// </summary>
        private bool SetChannelEnabled(int channelID)
        {
            bool added = false;
            _channels.AddOrUpdate(channelID, _ =>
            {
                added = true;
                return new ConcurrentQueue<ChannelMessage>();
            }, (id, queue) => queue);
            return added;
        }

        /// <summary>
        /// Draining through TryDequeue reports each discarded message to _dataStreamControl.
        /// </summary>
        private bool SetChannelDisabled(int channelID)
        {
            bool removed = _channels.TryRemove(channelID, out ConcurrentQueue<ChannelMessage> queue);
            if (removed)
            {
                while (TryDequeue(queue, out _))
                {
                    // nothing
                }
            }

            return removed;
        }

        public async Task<bool> DisableChannelAsync(int channelID, CancellationToken cancellationToken)
        {
            if (!SetChannelDisabled(channelID))
            {
                return false;
            }

            await ApplyChannelsSubSettingsAsync(cancellationToken);
            return true;
        }

        /// <summary>
        /// With channels {1, 2, 3} enabled and the list [2, 4], channels 1 and 3 are disabled, 4 is
        /// enabled and 2 keeps its queue. Settings are always sent once at the end, even when
        /// nothing changed. ConcurrentDictionary.Keys is a snapshot, so removing keys inside the
        /// loop is allowed.
        /// </summary>
        public Task SetEnabledChannelsListAsync(IReadOnlyList<int> enabledChannelsID, CancellationToken cancellationToken)
        {
            lock (_channels)
            {
                IEnumerable<int> disabledChannels = _channels.Keys.Where(channelID => !enabledChannelsID.Contains(channelID));
                foreach (int channelID in disabledChannels)
                {
                    SetChannelDisabled(channelID);
                }
            }
            IEnumerable<int> enabledChannels = enabledChannelsID.Where(channelID => !_channels.ContainsKey(channelID));
            foreach (int channelID in enabledChannels)
            {
                SetChannelEnabled(channelID);
            }

            return ApplyChannelsSubSettingsAsync(cancellationToken);
        }

        /// <summary>
        /// Only channels listed in _subSettings.Channels are affected. An enabled ID missing from
        /// that list gets a queue but no server-side change.
        /// </summary>
        private async Task ApplyChannelsSubSettingsAsync(CancellationToken cancellationToken)
        {
            try
            {
                Task task;
                lock (_subLocker)
                {
                    foreach (ArchiveChannel archiveChannel in _subSettings.Channels)
                    {
                        archiveChannel.IsPlayRecord = _channels.ContainsKey(archiveChannel.ChannelID);
                        archiveChannel.AnalyticsPlayMode = _channels.ContainsKey(archiveChannel.ChannelID)
                            ? AnalyticsPlayMode.MessagesWithFrames
                            : AnalyticsPlayMode.None;
                    }

                    _subSettings.ForceRewind = false;
                    _subSettings.ReceivePreviews = false;
                    task = _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
                }
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        /// <summary>
        /// When preview acquisition ends after a position has been set (Position != MinValue), a
        /// check-outdated marker for that position is appended to each enabled channel's queue.
        /// When the subscription's stop state changes, waiters are woken so they re-check
        /// IsStopped.
        /// </summary>
        private void SubscriptionOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(TelreRexArchiveSubscription.IsAcquiringPreviews):
                    lock (_subLocker)
                    {
                        if (!_subscription.IsAcquiringPreviews && _subSettings.Position != DateTime.MinValue)
                        {
                            var channels = _subSettings.Channels.Select(c => c.ChannelID);
                            foreach (int channelID in channels)
                            {
                                if (_channels.TryGetValue(channelID, out ConcurrentQueue<ChannelMessage> queue))
                                {
                                    Enqueue(queue, VideoMessageFactory.CreateCheckOutdatedFramesMessage(Marker, channelID, _subSettings.Position));
                                }
                            }
                        }
                    }
                    break;

                case nameof(TelreRexArchiveSubscription.IsStopped):
                    OnPropertyChanged(nameof(IsStopped));
                    _newFrameEvent.Set();
                    break;
            }
        }

        /// <summary>
        /// The event may already be disposed by Dispose, so a failed Set is ignored.
        /// </summary>
        private void Subscription_Disconnected(object sender, DisconnectedEventArgs e)
        {
            RaiseDisconnected();
            OnPropertyChanged(nameof(IsStopped));
            try
            {
                _newFrameEvent.Set();
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
        }

        /// <summary>
        /// Local only: nothing is sent to the server here. The pause reaches the server as Stop on
        /// the next SetPositionAsync.
        /// </summary>
        public void Pause()
        {
            _isPaused = true;
            _dataStreamControl.Pause();
        }

        /// <summary>
        /// Sends the saved direction only when the current direction is Stop. Otherwise it returns
        /// from inside the lock without contacting the server.
        /// </summary>
        public async Task ContinueAsync(CancellationToken cancellationToken)
        {
            _isPaused = false;
            _dataStreamControl.Continue();

            try
            {
                Task task;
                lock (_subLocker)
                {
                    if (_subSettings.Direction != ArchivePlayDirection.Stop)
                    {
                        return;
                    }

                    _subSettings.Direction = _directionBeforeStop;
                    task = _subscription.ApplyPlaybackSettingsAsync(_subSettings, cancellationToken);
                }
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ExceptionsTranslator.Translate(e);
            }
        }

        /// <summary>
        /// Handlers are detached before Close, and queues are drained afterwards. The event is then
        /// set so any waiting reader wakes before the event is disposed.
        /// </summary>
        public void Dispose()
        {
            _recordsSources.Dispose();
            _serverRecordsSource.Dispose();

            lock (_subLocker)
            {
                _subscription.Disconnected -= Subscription_Disconnected;
                _subscription.NewMedia -= Subscription_NewMessage;
                _subscription.NewPreviewMedia -= Subscription_NewPreviewMessage;
                _subscription.PropertyChanged -= SubscriptionOnPropertyChanged;

                _subscription.Close();

                foreach (int channelID in _channels.Keys)
                {
                    SetChannelDisabled(channelID);
                }
            }

            _newFrameEvent.Set();
            _newFrameEvent.Dispose();
        }

        private void RaiseDisconnected()
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Empties every queue but keeps all channels enabled, still reporting each removed message
        /// to _dataStreamControl. The reset stops waiters from waking for data that is now gone.
        /// </summary>
        public void ClearChannelsQueues()
        {
            foreach (ConcurrentQueue<ChannelMessage> queue in _channels.Values)
            {
                while (queue.TryDequeue(out ChannelMessage msg))
                {
                    _dataStreamControl.OnDequeue(msg);
                }
            }

            _newFrameEvent.Reset();
        }

        /// <summary>
        /// Waits at most one second for the event that enqueue, stop changes, disconnect and
        /// Dispose set.
        /// </summary>
        public Task WaitForMessageOrStop(CancellationToken cancellationToken)
        {
            return _newFrameEvent.WaitHandle.AsTask(TimeSpan.FromSeconds(1), cancellationToken);
        }
    }
}
