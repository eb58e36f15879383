/*
 * Turns a channel's realtime video feed into a stream of decodable messages for a playback
 * pipeline, with timing that accounts for backlog. The subscription raises NewMedia; each image
 * packet is converted and pushed into a locked queue, which is trimmed back to a key frame when it
 * reaches the limit. After StartAsync connects, a background pump moves messages from that queue
 * into an unbounded channel, which GetNextFrameAsync reads. The queue's count and time span are
 * republished after each change and feed the nested Synchronizer, which shortens waits while a
 * backlog exists. One cancellation source governs both the pump and the acceptance of new packets.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using Channel = System.Threading.Channels.Channel;

namespace TelreRex.Configurator.SDK.Models.Channels
{
    public class VideoMessagesSource : IVideoMessagesSource
    {
        /// <summary>
        /// Guards _messages against the subscription callback and the pump, which run
        /// independently.
        /// </summary>
        private readonly object _syncRoot = new();

        private readonly TelreRexChannel _channel;

        /// <summary>
        /// Cancelled by Stop or Dispose and never replaced, so once cancelled the pump ends and new
        /// packets are ignored for good.
        /// </summary>
        private readonly CancellationTokenSource _lifetime;

        private readonly RealtimeVideoSubscription _subscription;

        private readonly Queue<IVideoMessage> _messages;

        private readonly Channel<IVideoMessage> _messagesChannel;

        private const int MessagesMaxCount = 100;

        /// <summary>
        /// Timestamp of the newest converted frame; QueueDuration measures from the queue head up
        /// to it.
        /// </summary>
        private DateTime _lastFrameTime;

        private readonly Synchronizer _timeSynchronizer;

        private Task _messagesPumpTask;

        /// <summary>
        /// Subscribes to the channel's realtime video; frames flow once StartAsync connects.
        /// </summary>
        public VideoMessagesSource(TelreRexChannel channel)
        {
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            _lifetime = new CancellationTokenSource();
            _messages = new Queue<IVideoMessage>();
            _messagesChannel = Channel.CreateUnbounded<IVideoMessage>();
            _timeSynchronizer = new Synchronizer(new ClockBasedRealtimeSynchronizer(new MonotonicTimeProvider()), this);
            _subscription = new RealtimeVideoSubscription(channel);
            _subscription.NewMedia += SubscriptionOnNewMedia;
            _subscription.Disconnected += SubscriptionOnDisconnected;
        }

        public bool UseSubstream
        {
            get => _subscription.UseSubstream;
            set => _subscription.UseSubstream = value;
        }

        public VideoStreamMode VideoStreamMode
        {
            get => _subscription.Mode;
            set => _subscription.Mode = value;
        }

        FrameSourceStatistic IRawFrameSource.Statistic { get; }

        public int QueueCount { get; private set; }

        public TimeSpan QueueDuration { get; private set; }

        /// <summary>
        /// Must run under _syncRoot. With one message or none the duration is zero; otherwise a
        /// head at 1.0 s and a newest frame at 1.4 s give 0.4 s.
        /// </summary>
        private void RefreshQueueProperties()
        {
            QueueCount = _messages.Count;
            QueueDuration = _messages.Count > 1 ? _lastFrameTime.Subtract(_messages.Peek().Timestamp) : TimeSpan.Zero;
        }

        public event EventHandler Disconnected;

        public void Dispose()
        {
            // Cancelling first makes the callback drop any packet that arrives while the handlers
            // are being removed.
            _lifetime.Cancel();
            _subscription.NewMedia -= SubscriptionOnNewMedia;
            _subscription.Disconnected -= SubscriptionOnDisconnected;
            _subscription.Close();
            _messages.Clear();
            _lifetime.Dispose();
        }

        public ITimeSynchronizer<IVideoMessage> TimeSynchronizer => _timeSynchronizer;

        public async Task<bool> StartAsync(IVideoMessageSourceReporter reporter, CancellationToken cancellationToken)
        {
            // Without realtime video permission nothing is connected and false is returned at
            // once.
            if (!_channel.CanRealtimeVideo)
            {
                reporter.ReportPermissionError();
                return false;
            }

            var success = false;
            try
            {
                // Each known failure maps to one reporter call and yields false.
                // OperationCanceledException also catches TaskCanceledException, and the general
                // catch comes last so the specific ones take precedence.
                await _subscription.ConnectAsync(cancellationToken).ConfigureAwait(false);
                success = true;
            }
            catch (OperationCanceledException)
            {
                reporter.ReportCancel();
            }
            catch (InvalidOperationException)
            {
                reporter.ReportAlreadyConnected();
            }
            catch (ConnectionLimitException)
            {
                reporter.ReportConnectionLimit();
            }
            catch (UnauthorizedAccessException)
            {
                reporter.ReportUnauthorizedAccess();
            }
            catch (Exception error)
            {
                reporter.Report(error);
            }

            if (success)
            {
                // The pump starts only after a successful connect and runs on the thread pool
                // until the lifetime token is cancelled; the caller's token does not stop it.
                _messagesPumpTask = Task.Run(() => MessagesPump(_lifetime.Token), _lifetime.Token);
            }

            return success;
        }

        public void Stop()
        {
            _lifetime.Cancel();
        }

        public void RequestOneFrame()
        {
            _subscription.RequestOneFrame();
        }

        Task<IVideoMessage> IRawFrameSource.GetNextFrameAsync(CancellationToken cancellationToken)
        {
            // Waits until the pump writes a message; once the pump has completed the writer, reads
            // from the emptied channel fail with ChannelClosedException.
            return _messagesChannel.Reader.ReadAsync(cancellationToken).AsTask();
        }

        bool IRawFrameSource.IsFrameActual(IChannelMessage frame) => true;

        private void SubscriptionOnNewMedia(object sender, MediaPacket packet)
        {
            static bool IsNextFrameKey(Queue<IVideoMessage> messages) => messages.Count > 0 && messages.Peek().IsKeyFrame;

            if (_lifetime.IsCancellationRequested)
            {
                return;
            }

            if (packet is TelreRexImage telreRexImage)
            {
                VideoMessage videoMessage;

                try
                {
                    // Frames whose codec has no mapping throw here and are dropped before they
                    // reach the queue.
                    videoMessage = ToVideoMessage(telreRexImage);
                    _lastFrameTime = videoMessage.Timestamp;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return;
                }

                lock (_syncRoot)
                {
                    _messages.Enqueue(videoMessage);
                    // On reaching the limit, messages are dropped from the head until fewer than
                    // 100 remain and the head is a key frame, so the consumer resumes at a frame
                    // that decodes on its own. Example: with 100 queued and key frames at indexes
                    // 30 and 70, the loop drops 30 messages and stops; with no key frame it
                    // empties the queue.
                    if (_messages.Count >= MessagesMaxCount)
                    {
                        while (_messages.Count > 0)
                        {
                            _messages.Dequeue();
                            if (_messages.Count < MessagesMaxCount && IsNextFrameKey(_messages))
                            {
                                break;
                            }
                        }
                    }

                    RefreshQueueProperties();
                }
            }
        }

        private void SubscriptionOnDisconnected(object sender, DisconnectedEventArgs e)
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        private async Task MessagesPump(CancellationToken cancellationToken)
        {
            var messagesChannelWriter = _messagesChannel.Writer;

            try
            {
                // Moves one message at a time; when the queue is empty it sleeps 1 ms and polls
                // again.
                while (!cancellationToken.IsCancellationRequested)
                {
                    if (TryGetNextMessage(out var message))
                    {
                        // The channel is unbounded, so this write normally finishes without
                        // waiting.
                        await messagesChannelWriter.WriteAsync(message, cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        await Task.Delay(1, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
                // Ignored
            }
            finally
            {
                // Completing the writer tells readers that no more messages will come, whether the
                // loop ended by cancellation or by an error.
                messagesChannelWriter.TryComplete();
            }
        }

        private bool TryGetNextMessage(out IVideoMessage message)
        {
            lock (_syncRoot)
            {
                if (_messages.Count > 0)
                {
                    message = _messages.Dequeue();
                    RefreshQueueProperties();
                    return true;
                }
            }

            message = null;
            return false;
        }

        /// <summary>
        /// Adapter for the pipeline's message contract; decoder parameters, crop and tag are fixed
        /// to empty values, and every message is stream data.
        /// </summary>
        private class VideoMessage : IVideoMessage
        {
            public DateTime Timestamp { get; set; }
            public IFrameData Data { get; set; }
            public bool IsKeyFrame { get; set; }
            public int KeyFrameIdx { get; set; }
            public bool IsInvertedColors { get; set; }
            public Play.Decoding.ImageCodecType ImageCodecType { get; set; }
            public bool HasAlarm { get; set; }

            public IntPtr DecoderParameters => IntPtr.Zero;
            public ChannelMessageType MessageType => ChannelMessageType.StreamData;
            public Crop Crop => null;
            public object Tag => null;
        }

        /// <summary>
        /// Wraps a clock-based realtime synchronizer and reads the owner's queue statistics on each
        /// call.
        /// </summary>
        private class Synchronizer : ITimeSynchronizer<IVideoMessage>
        {
            private readonly ClockBasedRealtimeSynchronizer _internalSynchronizer;

            private readonly VideoMessagesSource _queueOwner;

            private static readonly TimeSpan Correction = TimeSpan.FromMilliseconds(-5);

            /// <summary>
            /// Queue count above which frames are released with no wait.
            /// </summary>
            private const int OverflowThreshold = 20;

            public Synchronizer(ClockBasedRealtimeSynchronizer internalSynchronizer,
                VideoMessagesSource queueOwner)
            {
                _internalSynchronizer = internalSynchronizer;
                _queueOwner = queueOwner;
            }

            /// <summary>
            /// While the queue spans any time, each call applies a -5 ms clock correction. Above 20
            /// queued messages the wait is zero, so 21 queued returns zero while 20 defers to the
            /// inner synchronizer.
            /// </summary>
            public TimeSpan GetWaitTime(IVideoMessage element)
            {
                if (_queueOwner.QueueDuration > TimeSpan.Zero)
                {
                    _internalSynchronizer.CorrectClock(Correction);
                }

                if (_queueOwner.QueueCount > OverflowThreshold)
                {
                    return TimeSpan.Zero;
                }

                return _internalSynchronizer.GetWaitTime(element);
            }

            public void Reset() => _internalSynchronizer.Reset();
        }

        /// <summary>
        /// Converts one image packet; HasAlarm is true only for AlarmType.Alarm, and the codec
        /// mapping may throw.
        /// </summary>
        private static VideoMessage ToVideoMessage(TelreRexImage telreRexImage) => new VideoMessage
        {
            ImageCodecType = GetCodecType(telreRexImage.ImageCodecType),
            Data = FrameDataFactory.FromBytes(telreRexImage.Data),
            Timestamp = telreRexImage.Timestamp,
            KeyFrameIdx = telreRexImage.KeyFrameIdx,
            IsInvertedColors = telreRexImage.IsInvertedColors,
            IsKeyFrame = telreRexImage.IsKeyFrame,
            HasAlarm = telreRexImage.Alarm == AlarmType.Alarm
        };

        /// <summary>
        /// Maps the SDK codec enum to the decoder's; Mjpeg becomes Jpeg, and any other value throws
        /// ArgumentOutOfRangeException, which the callback treats as a dropped frame.
        /// </summary>
        private static Play.Decoding.ImageCodecType GetCodecType(ImageCodecType codecType)
        {
            return codecType switch
            {
                ImageCodecType.TelreRexPicture => Play.Decoding.ImageCodecType.TelreRexPicture,
                ImageCodecType.Mjpeg => Play.Decoding.ImageCodecType.Jpeg,
                ImageCodecType.Hikvision => Play.Decoding.ImageCodecType.Hikvision,
                ImageCodecType.Mpeg4 => Play.Decoding.ImageCodecType.Mpeg4,
                ImageCodecType.H264 => Play.Decoding.ImageCodecType.H264,
                ImageCodecType.H265 => Play.Decoding.ImageCodecType.H265,
                _ => throw new ArgumentOutOfRangeException(nameof(codecType), codecType, null)
            };
        }
    }
}
