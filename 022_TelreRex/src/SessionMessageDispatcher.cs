/*
 * Tracks which fake sessions want video, audio and detector events on each channel, plus counts of
 * log and user-action subscribers, and turns that state into a realtime filter command for the
 * server. Each change arms a one-shot 250 ms timer; when it fires, ApplyFilter reads the state
 * under _syncRoot, builds one mode per channel and the server-wide flags, updates the
 * frame-on-demand service for each channel and sends SetRealtimeFilterCommand. OnFakeSend
 * interprets commands from sessions, answers login handshakes locally and forwards image requests.
 * Process routes incoming image blocks and audio packets to the consumers registered on their
 * channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex
{
    internal class SessionMessageDispatcher : IDisposable
    {
        /// <summary>
        /// One-shot timer that folds bursts of subscription changes into a single filter send.
        /// </summary>
        [NotNull] private readonly Timer _delaySend;
        /// <summary>
        /// Invoked on every use of RequestDispatcher, so each send goes through whatever dispatcher
        /// the factory returns at that moment.
        /// </summary>
        private readonly Func<IRequestDispatcher> _getRequestDispatcher;
        /// <summary>
        /// Changed only through Interlocked; ApplyFilter reads it without the lock.
        /// </summary>
        private int _logSubscriptionsCounter;

        private IRequestDispatcher RequestDispatcher
        {
            get { return _getRequestDispatcher.Invoke(); }
        }

        private int _userActionSubscriptionsCounter;
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Maps a channel number to the consumers on it; read and replaced only under _syncRoot.
        /// </summary>
        private readonly ConsumerCollection<VideoConsumer> _videoConsumers = new ConsumerCollection<VideoConsumer>();
        private readonly ConsumerCollection<AudioConsumer> _audioConsumers = new ConsumerCollection<AudioConsumer>();
        /// <summary>
        /// Upper bound of the channels ApplyFilter covers; OnFakeSend overwrites it on each channel
        /// command, and channels at or above it are left out of the filter.
        /// </summary>
        public int ChannelsCount { get; set; } = 32;

        /// <summary>
        /// Shared empty lists used whenever a channel has no consumers.
        /// </summary>
        private static readonly IReadOnlyList<VideoConsumer> NoVideoConsumers = new VideoConsumer[0];
        private static readonly IReadOnlyList<AudioConsumer> NoAudioConsumers = new AudioConsumer[0];

        /// <summary>
        /// Detector subscriptions are kept per channel, not per session: one mode for each channel.
        /// </summary>
        private readonly Dictionary<int, DetectorSubscriptionMode> _notifications =
            new Dictionary<int, DetectorSubscriptionMode>();

        private readonly IFrameOnDemandService _frameOnDemandService;

        public SessionMessageDispatcher([NotNull] Func<IRequestDispatcher> getDispatcher)
        {
            _getRequestDispatcher = getDispatcher ?? throw new ArgumentNullException(nameof(getDispatcher));
            // On-demand frame requests go through the same dispatcher lookup as filter sends.
            _frameOnDemandService = new FrameOnDemandService(r => RequestDispatcher.SendRequest(r));
            // Created stopped; StartTimer arms it.
            _delaySend = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// All exceptions are swallowed here, so a failed send is not retried until another change
        /// arms the timer.
        /// </summary>
        private void OnTimer(object state)
        {
            try
            {
                ApplyFilter();
            }
            catch (ServerDisconnectedException)
            {
                // Just ignore since disconnection means we have nothing to do
            }
            catch (Exception)
            {
            }
        }

        private void StartTimer()
        {
            // Each call resets the due time, so changes less than 250 ms apart push the send back
            // and end in one ApplyFilter call with the latest state; changes at 0, 100 and 200 ms
            // give one send near 450 ms.
            _delaySend.Change(250, Timeout.Infinite);
        }

        #region Subscribing

        private void SubscribeVideo(TelreRexFakeSession session, int channelID, bool substream,
            VideoStreamMode mode)
        {
            lock (_syncRoot)
            {
                var consumers = _videoConsumers.GetOrAdd(channelID, NoVideoConsumers);
                // A session already on the channel has its stream and mode changed in place
                // instead of getting a second consumer.
                var referent = consumers.FirstOrDefault(a => a.Session == session);
                if (referent == null)
                {
                    // The channel's entry is replaced with the list AppendToList returns.
                    _videoConsumers[channelID] = consumers.AppendToList(new VideoConsumer(session, substream, mode));
                }
                else
                {
                    referent.ChangeStream(substream, mode);
                }

                StartTimer();
            }
        }

        private void ReSubscribeVideo(TelreRexFakeSession session, int channelID,
            VideoStreamMode mode)
        {
            lock (_syncRoot)
            {
                if (_videoConsumers.TryGetValue(channelID, out var consumers))
                {
                    // First throws if this session has no consumer on the channel, while an
                    // unknown channel is passed over; the substream choice is kept and only the
                    // mode changes.
                    var consumer = consumers.First(a => a.Session == session);
                    consumer.ChangeStream(consumer.Substream, mode);
                }

                StartTimer();
            }
        }

        private void SubscribeAudio(TelreRexFakeSession session, int channelID)
        {
            lock (_syncRoot)
            {
                var consumers = _audioConsumers.GetOrAdd(channelID, NoAudioConsumers);
                // A repeat subscription by the same session adds nothing, but the timer is still
                // armed.
                var referent = consumers.FirstOrDefault(a => a.Session == session);
                if (referent == null)
                {
                    _audioConsumers[channelID] = consumers.AppendToList(new AudioConsumer(session));
                }

                StartTimer();
            }
        }

        public void SubscribeNotifications(int channelID, DetectorSubscriptionMode mode)
        {
            lock (_syncRoot)
            {
                // The first mode stored for a channel wins; a later call with another mode leaves
                // it unchanged until UnsubscribeNotifications removes it.
                if (!_notifications.ContainsKey(channelID))
                {
                    _notifications.Add(channelID, mode);
                }

                StartTimer();
            }
        }

        #endregion

        #region Unsubscribing

        public void UnsubscribeAll(TelreRexFakeSession session)
        {
            // A channel of -1 clears the session from every channel; detector subscriptions are
            // channel-wide and stay.
            UnsubscribeVideo(session, -1);
            UnsubscribeAudio(session, -1);
        }

        /// <summary>
        /// A channel of 0 or more removes this session from that channel only; a negative channel
        /// removes it from every channel. Channels it leaves empty are dropped. The timer is
        /// re-armed only if something changed.
        /// </summary>
        private void UnsubscribeMedia<T>(ConsumerCollection<T> consumers, TelreRexFakeSession session, int channel)
            where T : ConsumerBase
        {
            lock (_syncRoot)
            {
                bool anyChange = false;
                if (channel >= 0)
                {
                    if (consumers.TryGetValue(channel, out var current) && current.Any(x => x.Session == session))
                    {
                        anyChange = true;
                        // Removing the last consumer drops the channel; otherwise a new filtered
                        // list replaces the old one instead of editing it, so a list already
                        // handed to Process stays unchanged.
                        if (current.Count == 1)
                            consumers.Remove(channel);
                        else
                            consumers[channel] = new List<T>(current.Where(x => x.Session != session));
                    }
                }
                else
                {
                    // ToList snapshots the pairs because the loop removes and replaces entries.
                    foreach (var kvp in consumers.ToList())
                    {
                        var removingItems = kvp.Value.Where(x => x.Session == session).ToList();
                        // Every consumer on this channel belongs to the session, so the whole
                        // entry goes.
                        if (removingItems.Count == kvp.Value.Count)
                        {
                            anyChange |= consumers.Remove(kvp.Key);
                            continue;
                        }

                        if (removingItems.Count > 0)
                        {
                            consumers[kvp.Key] = new List<T>(kvp.Value.Except(removingItems));
                            anyChange = true;
                        }
                    }
                }

                if (anyChange)
                    StartTimer();
            }
        }

        private void UnsubscribeVideo(TelreRexFakeSession session, int channel)
        {
            UnsubscribeMedia(_videoConsumers, session, channel);
        }

        private void UnsubscribeAudio(TelreRexFakeSession session, int channel)
        {
            UnsubscribeMedia(_audioConsumers, session, channel);
        }

        public void UnsubscribeNotifications(int channel)
        {
            lock (_syncRoot)
            {
                if (_notifications.Remove(channel))
                {
                    StartTimer();
                }
            }
        }

        #endregion

        #region LogRealTime

        public void SubscribeLogNotifications()
        {
            // Only the 0 to 1 and 1 to 0 transitions change the server flags, so only they arm the
            // timer.
            if (Interlocked.Increment(ref _logSubscriptionsCounter) == 1)
            {
                StartTimer();
            }
        }

        public void UnsubscribeLogNotifications()
        {
            if (Interlocked.Decrement(ref _logSubscriptionsCounter) == 0)
            {
                StartTimer();
            }
        }

        #endregion

        #region UserActions

        public void SubscribeUserActionNotifications()
        {
            if (Interlocked.Increment(ref _userActionSubscriptionsCounter) == 1)
            {
                StartTimer();
            }
        }

        public void UnsubscribeUserActionNotifications()
        {
            if (Interlocked.Decrement(ref _userActionSubscriptionsCounter) == 0)
            {
                StartTimer();
            }
        }

        #endregion

        private void ApplyFilter()
        {
            var channelModes = new RealtimeFilterChannelMode[ChannelsCount];
            lock (_syncRoot)
            {
                // Every channel below ChannelsCount gets an entry, None when nothing is
                // subscribed, and the on-demand service is updated for each, empty ones included.
                for (int chan = 0; chan < ChannelsCount; chan++)
                {
                    if (!_videoConsumers.TryGetValue(chan, out var videos))
                        videos = NoVideoConsumers;
                    if (!_audioConsumers.TryGetValue(chan, out var audios))
                        audios = NoAudioConsumers;
                    DetectorSubscriptionMode? notifications = null;
                    if (_notifications.TryGetValue(chan, out var m))
                        notifications = m;
                    var mode = GetChannelMode(videos, audios, notifications);
                    channelModes[chan] = mode;
                    ProcessOnDemandVideo(chan, videos);
                }
            }

            // Log subscribers set Log; user-action subscribers set both UserAction and
            // UserMessage.
            var serverMode = RealtimeFilterServerMode.None;
            if (_logSubscriptionsCounter > 0)
            {
                serverMode |= RealtimeFilterServerMode.Log;
            }

            if (_userActionSubscriptionsCounter > 0)
            {
                serverMode |= RealtimeFilterServerMode.UserAction | RealtimeFilterServerMode.UserMessage;
            }

            // Sent outside the lock; a ServerDisconnectedException or other failure ends up in
            // OnTimer.
            RequestDispatcher.SendRequest(new SetRealtimeFilterCommand(serverMode, channelModes));
        }

        private static RealtimeFilterChannelMode GetChannelMode(
            IReadOnlyList<VideoConsumer> videos,
            IReadOnlyList<AudioConsumer> audios,
            DetectorSubscriptionMode? notifications)
        {
            var mode = RealtimeFilterChannelMode.None;
            // Only consumers in a subscribe mode ask the server to stream frames; the others are
            // handled by ProcessOnDemandVideo.
            foreach (var video in videos.Where(item => item.Mode.IsOnSubscribeMode))
            {
                // Key frames are always requested for the chosen stream; delta frames only in
                // AllFrames mode.
                if (video.Substream)
                {
                    mode |= RealtimeFilterChannelMode.SubVideoKeyFrames;
                    if (video.Mode == VideoStreamMode.AllFrames)
                    {
                        mode |= RealtimeFilterChannelMode.SubVideoDeltaFrames;
                    }
                }
                else
                {
                    mode |= RealtimeFilterChannelMode.MainVideoKeyFrames;
                    if (video.Mode == VideoStreamMode.AllFrames)
                    {
                        mode |= RealtimeFilterChannelMode.MainVideoDeltaFrames;
                    }
                }
            }

            if (audios.Any())
            {
                mode |= RealtimeFilterChannelMode.Audio;
            }

            if (notifications.HasValue)
            {
                switch (notifications.GetValueOrDefault())
                {
                    case DetectorSubscriptionMode.WithoutImage:
                        mode |= RealtimeFilterChannelMode.Events;
                        break;
                    // Image modes need key frames to attach. If no consumer already gets key
                    // frames, the server is asked for them only after an analytics event. Example:
                    // one substream AllFrames consumer plus WithMainstreamImage gives
                    // SubVideoKeyFrames, SubVideoDeltaFrames and Events, and no extra mainstream
                    // flag.
                    case DetectorSubscriptionMode.WithMainstreamImage:
                        mode |= RealtimeFilterChannelMode.Events;
                        if (!mode.HasFlag(RealtimeFilterChannelMode.MainVideoKeyFrames) &&
                            !mode.HasFlag(RealtimeFilterChannelMode.SubVideoKeyFrames))
                        {
                            mode |= RealtimeFilterChannelMode.MainVideoKeyFramesOnlyAfterVideoAnalyticsEvent;
                        }

                        break;
                    case DetectorSubscriptionMode.WithSubstreamImage:
                        mode |= RealtimeFilterChannelMode.Events;
                        if (!mode.HasFlag(RealtimeFilterChannelMode.MainVideoKeyFrames) &&
                            !mode.HasFlag(RealtimeFilterChannelMode.SubVideoKeyFrames))
                        {
                            mode |= RealtimeFilterChannelMode.SubVideoKeyFramesOnlyAfterVideoAnalyticsEvent;
                        }

                        break;
                }
            }

            return mode;
        }

        /// <summary>
        /// A single subscribe-mode consumer turns on-demand off (null), since the filter already
        /// streams the channel. Otherwise all consumers' modes are folded with Compose, and the
        /// mainstream is used if any consumer wants it. Example: a substream consumer in mode A and
        /// a mainstream one in mode B give Compose(A, B) with useMainstream true; with no consumers
        /// the mode is null and useMainstream false.
        /// </summary>
        private void ProcessOnDemandVideo(int channelId, IReadOnlyList<VideoConsumer> videos)
        {
            bool useMainstream = false;
            VideoStreamMode? accumulatedMode = null;
            foreach (var video in videos)
            {
                if (video.Mode.IsOnSubscribeMode)
                {
                    accumulatedMode = null;
                    break;
                }

                useMainstream |= !video.Substream;
                accumulatedMode = accumulatedMode.HasValue
                    ? VideoStreamMode.Compose(accumulatedMode.Value, video.Mode)
                    : video.Mode;
            }

            _frameOnDemandService.SetMode(channelId, accumulatedMode, useMainstream);
        }

        public void Process(TelreRexImageBlock image)
        {
            // The list is fetched under the lock but iterated outside it; removals install new
            // lists instead of editing the one being iterated.
            foreach (var consumer in GetVideoConsumers(image))
            {
                consumer.SendBlock(image);
            }
        }

        public void Process(TelreRexAudioPacket audioPacket)
        {
            foreach (var consumer in GetAudioConsumers(audioPacket))
            {
                consumer.SendAudio(audioPacket);
            }
        }

        private IReadOnlyList<VideoConsumer> GetVideoConsumers(TelreRexImageBlock image)
        {
            lock (_syncRoot)
            {
                // Image blocks are routed by SourceNumber, audio packets by ChannelID.
                return _videoConsumers.TryGetValue(image.SourceNumber, out var consumers)
                    ? consumers
                    : NoVideoConsumers;
            }
        }

        private IReadOnlyList<AudioConsumer> GetAudioConsumers(TelreRexAudioPacket audioPacket)
        {
            lock (_syncRoot)
            {
                return _audioConsumers.TryGetValue(audioPacket.ChannelID, out var consumers)
                    ? consumers
                    : NoAudioConsumers;
            }
        }

        /// <summary>
        /// channelsCount from the caller updates ChannelsCount before each channel command; command
        /// types not matched here are ignored.
        /// </summary>
        public void OnFakeSend(TelreRexFakeSession session, ISerializableCommand request,
            AccessLevel accessLevel, int channelsCount)
        {
            switch (request)
            {
                case ProbeLoginCommand _:
                {
                    // The login handshake is answered locally with a fixed nonce.
                    session.Reply(new NonceSignal("dummy_nonce"));
                    break;
                }

                case DigestLoginCommand _:
                {
                    // The reply carries the caller-supplied access level in its server form, as
                    // text.
                    var serverVal = accessLevel.ToServerValue();
                    session.Reply(new LoginSignal(serverVal.ToString()));
                    break;
                }

                case SubscribeVideoCommand subscribeVideoCommand:
                {
                    var channelID = subscribeVideoCommand.ChannelID;
                    var substream = subscribeVideoCommand.EnableSubstream;
                    var mode = subscribeVideoCommand.Mode;

                    ChannelsCount = channelsCount;

                    SubscribeVideo(session, channelID, substream, mode);
                    break;
                }

                case SubscribeAudioCommand subscribeAudioCommand:
                {
                    var channelID = subscribeAudioCommand.ChannelID;

                    ChannelsCount = channelsCount;

                    SubscribeAudio(session, channelID);
                    break;
                }

                case SubscribeDetectorCommand subscribeDetectorCommand:
                {
                    var channelID = subscribeDetectorCommand.ChannelID;
                    ChannelsCount = channelsCount;

                    SubscribeNotifications(channelID, subscribeDetectorCommand.Mode);
                    break;
                }

                case SetTimegapCommand setTimegapCommand:
                {
                    ChannelsCount = channelsCount;
                    // Changes the mode of the session's existing video consumer and keeps its
                    // stream choice.
                    ReSubscribeVideo(session, setTimegapCommand.ChannelID, setTimegapCommand.Mode);
                    break;
                }

                case UnsubscribeVideoCommand unsubscribeVideoCommand:
                {
                    var channelID = unsubscribeVideoCommand.ChannelID;

                    ChannelsCount = channelsCount;
                    UnsubscribeVideo(session, channelID);
                    break;
                }

                case UnsubscribeDetectorCommand unsubscribeDetectorCommand:
                {
                    var channelID = unsubscribeDetectorCommand.ChannelID;

                    ChannelsCount = channelsCount;
                    UnsubscribeNotifications(channelID);
                    break;
                }

                // Acknowledgements need no action.
                case KeyFrameAckCommand _:
                {
                    break;
                }

                case GetImageCommand _:
                {
                    // Passed unchanged to the server.
                    RequestDispatcher.SendRequest(request);
                    break;
                }
            }
        }

        #region Nested types

        private class ConsumerCollection<TConsumer> : Dictionary<int, IReadOnlyList<TConsumer>>
        {
        }

        private abstract class ConsumerBase
        {
            public TelreRexFakeSession Session { get; }

            protected ConsumerBase([NotNull] TelreRexFakeSession session)
            {
                Session = session ?? throw new ArgumentNullException(nameof(session));
            }

            protected void Send(TelreRexMessage msg)
            {
                Session.Reply(msg);
            }
        }

        private class VideoConsumer : ConsumerBase
        {
            /// <summary>
            /// Both start true, so a consumer forwards blocks from both streams until the first
            /// block of its chosen stream arrives; volatile because SendBlock runs outside
            /// _syncRoot while ChangeStream runs inside it.
            /// </summary>
            private volatile bool _acceptsMainstream = true;
            private volatile bool _acceptsSubstream = true;

            public bool Substream { get; private set; }

            public VideoStreamMode Mode { get; private set; }

            public VideoConsumer([NotNull] TelreRexFakeSession session, bool substream, VideoStreamMode mode)
                : base(session)
            {
                Substream = substream;
                Mode = mode;
            }

            public void ChangeStream(bool newSubstream, VideoStreamMode newMode)
            {
                // A stream switch reopens both gates, so the old stream keeps flowing until the
                // new one delivers its first block; a change of mode alone leaves the gates as
                // they are.
                if (Substream != newSubstream)
                {
                    _acceptsMainstream = true;
                    _acceptsSubstream = true;
                    Substream = newSubstream;
                }

                Mode = newMode;
            }

            /// <summary>
            /// Example: a consumer switched from main to sub still forwards mainstream blocks; its
            /// first substream block closes the mainstream gate, and after that only substream
            /// blocks pass.
            /// </summary>
            public void SendBlock(TelreRexImageBlock block)
            {
                if (block.IsSubstream)
                {
                    if (!_acceptsSubstream)
                        return;
                    if (_acceptsMainstream && Substream)
                    {
                        _acceptsMainstream = false;
                    }
                }
                else
                {
                    if (!_acceptsMainstream)
                        return;
                    if (_acceptsSubstream && !Substream)
                    {
                        _acceptsSubstream = false;
                    }
                }

                Send(block);
            }
        }

        private class AudioConsumer : ConsumerBase
        {
            public AudioConsumer([NotNull] TelreRexFakeSession session) : base(session)
            {
            }

            public void SendAudio(TelreRexAudioPacket audioPacket)
            {
                Send(audioPacket);
            }
        }

        #endregion

        public void Dispose()
        {
            // Only the timer is released; consumers and notification state are left as they are.
            _delaySend.Dispose();
        }
    }
}
