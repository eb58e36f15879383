/*
 * Streams one channel of recorded video, and optionally audio, from a video server's archive into
 * the pipeline as media packets, and adds a subtitle stream that shows the source time. The static
 * ConnectAsync overloads open the server connection, either directly or after a middleware
 * approval. CreateConnectImplAsync then subscribes to the archive and starts forward playback at
 * the start position. The subscription's NewMedia event feeds EnqueueVideo and EnqueueAudio, which
 * put messages into a shared queue wired to pause and continue the subscription, and ProcessAsync
 * drains that queue. Video export time is rebuilt from the gaps between source timestamps, long
 * gaps are cut to one second and recorded as holes, and audio is laid against that timeline with
 * silence packets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using FFmpeg.AutoGen;

using Microsoft.Extensions.Logging;

using TelreRex.Archive;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Exporter.Codec;
using TelreRex.Exporter.Codec.Common;
using TelreRex.Exporter.Codec.MediaDecoder;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Models.Middleware;
using TelreRex.Exporter.Services;
using TelreRex.Play;

namespace TelreRex.Exporter.ArchiveSource;

using MediaPacket = TelreRex.Exporter.Codec.Common.MediaPacket;

/// <summary>
/// Instances come only from the ConnectAsync methods, since the constructor is private;
/// ProcessAsync overrides the base block's processing loop to produce the packets.
/// </summary>
internal sealed class ArchiveConnection : SourceBlockBase<MediaPacket>
{
    /// <summary>
    /// A subtitle waiting for its end: the source second it shows and the export time where it
    /// starts. It is emitted once a frame from a different source second advances the export time.
    /// </summary>
    private sealed class PendingSubtitle
    {
        public DateTime SourceTime { get; set; }

        public TimeSpan Start { get; set; }
    }

    /// <summary>
    /// The same value is stamped as Server on every audio and video message built here.
    /// </summary>
    public string Inn => _server.Settings.Inn;

    public string ChannelName
    {
        get
        {
            // Takes the first channel marked for record playback; if no channel is marked, the
            // name is empty.
            var channel = _playbackSettings.Channels.FirstOrDefault(s => s.IsPlayRecord);
            return channel == null ? string.Empty : _server.Channels[channel.ChannelID].Name;
        }
    }

    /// <summary>
    /// Set once by TryToInitialize; it stays 0 until detection, and also when detection finds no
    /// usable intervals.
    /// </summary>
    public double AvgFps { get; private set; }

    /// <summary>
    /// Output timeline position of the latest video frame. It is zero at the first frame and
    /// advances by the source gap to each later frame, with long gaps clipped to _gapDiff.
    /// </summary>
    private TimeSpan VideoExportTime { get; set; } = TimeSpan.Zero;

    /// <summary>
    /// Output timeline position for the next audio packet, advanced by each pushed packet's
    /// estimated duration and by each silence packet.
    /// </summary>
    private TimeSpan AudioExportTime { get; set; } = TimeSpan.Zero;

    private PendingSubtitle? _pendingSubtitle;
    private bool _fpsDetected;

    /// <summary>
    /// Frame timestamps collected for frame-rate detection; it can grow to 1000 entries before
    /// detection is forced.
    /// </summary>
    private readonly List<VideoChannelMessage> _videoChannelBuffer = new(50);
    /// <summary>
    /// Completed with the first key frame seen at or after the point where the frame rate is
    /// detected; TrySetResult keeps only the first result.
    /// </summary>
    private readonly TaskCompletionSource<VideoMessage> _firstVideoPacketTask = new();
    private readonly TaskCompletionSource<AudioMessage> _firstAudioPacketTask = new();
    /// <summary>
    /// Timestamp of the first accepted key frame; until it is set, non-key frames are dropped.
    /// </summary>
    private DateTime _firstFrameTimestamp = DateTime.MinValue;
    private DateTime _lastFrameTimestamp = DateTime.MinValue;
    /// <summary>
    /// Set from each received packet's own timestamp, not from the adjusted message timestamp, so
    /// every AAC sub-message from one packet leaves the same value.
    /// </summary>
    private DateTime _lastAudioFrameTimestamp = DateTime.MinValue;
    /// <summary>
    /// Timestamp and estimated length of the last audio message pushed, used to find where audio
    /// ended before a hole.
    /// </summary>
    private DateTime _lastAudioTimestamp = DateTime.MinValue;
    private TimeSpan _lastAudioLength = TimeSpan.Zero;
    /// <summary>
    /// Audio is not pushed until the first video frame has set this.
    /// </summary>
    private DateTime _firstVideoTimestamp = DateTime.MinValue;
    private DateTime _firstAudioTimestamp = DateTime.MinValue;
    private DateTime _lastVideoTimestamp = DateTime.MinValue;
    private DateTime _lastSubtitleTimestamp = DateTime.MinValue;
    private TimeSpan _previousSubtitleTime = TimeSpan.Zero;
    /// <summary>
    /// A jump between consecutive video timestamps larger than this counts as a hole.
    /// </summary>
    private readonly TimeSpan _maxTimestampDiff = TimeSpan.FromSeconds(1.5);
    /// <summary>
    /// Each hole takes this much export time, whatever its real length.
    /// </summary>
    private readonly TimeSpan _gapDiff = TimeSpan.FromSeconds(1);
    /// <summary>
    /// Source-time spans of holes found by PushVideo; PushAudio marks each one found after it has
    /// aligned audio to it.
    /// </summary>
    private readonly List<(DateTime StartPos, DateTime EndPos, bool IsFound)> _holes = new();
    /// <summary>
    /// Holds audio until the video has advanced 3 seconds past it, so that holes in that range are
    /// known before the audio is placed.
    /// </summary>
    private readonly ConcurrentQueue<AudioMessage> _audioMessagesQueue = new();
    /// <summary>
    /// Shared between the NewMedia handler, which enqueues, and ProcessAsync, which dequeues.
    /// </summary>
    private readonly ImageArchiveQueue<ChannelMessage> _messages;
    private readonly TelreRexServer _server;
    private readonly TelreRexArchiveSubscription _archiveSub;
    private readonly PlaybackSettings _playbackSettings;
    private readonly DateTime _endPosition;
    private readonly DateTime _startPosition;
    private bool _hasError;
    /// <summary>
    /// Set either when Stop is applied or on EndOfRecording; in both cases ProcessAsync drains the
    /// queue and finishes.
    /// </summary>
    private bool _hasStopBeenSent;
    /// <summary>
    /// Int flag so Interlocked.Exchange can make Dispose run once.
    /// </summary>
    private int _disposed;
    /// <summary>
    /// Codec and sample rate copied onto silence packets; the codec follows the latest audio
    /// message, while the rate is locked to the first one seen.
    /// </summary>
    private CodecType _lastAudioCodecType = CodecType.CodecName_PCM_ALAW;
    /// <summary>
    /// Frames since the last key frame; it is reset to 0 on each key frame.
    /// </summary>
    private int _lastDeltaVideoIndex;
    private int _videoImageIndex;
    /// <summary>
    /// Fixed by the first audio message; later audio with a different rate is dropped in PushAudio.
    /// </summary>
    private int _lastAudioSampleRate;
    private readonly ILogger _logger;

    /// <summary>
    /// Hooks the subscription events here. CreateConnectImplAsync builds the instance before
    /// applying playback settings, so the handlers are attached before playback is started.
    /// </summary>
    private ArchiveConnection(ILogger logger, TelreRexServer server, TelreRexArchiveSubscription archiveSub,
        PlaybackSettings playbackSettings, DateTime startPosition, DateTime endPosition) : base(logger)
    {
        _logger = logger;
        _server = server;
        _archiveSub = archiveSub;
        _playbackSettings = playbackSettings;
        _endPosition = endPosition;
        _startPosition = startPosition;
        // The queue orders messages by timestamp and is handed the subscription's Pause and
        // Continue so that it can hold back playback.
        _messages = new ImageArchiveQueue<ChannelMessage>(item => item.Timestamp, Pause, Continue);

        _archiveSub.Disconnected += OnDisconnected;
        _archiveSub.ConnectionsLimit += OnConnectionsLimit;
        _archiveSub.NoDisks += OnNoDisks;
        _archiveSub.EndOfRecording += OnEndOfRecording;
        _archiveSub.NewMedia += OnNewMedia;

        _videoChannelBuffer.Clear();
    }

    public override void Dispose()
    {
        // Interlocked.Exchange makes a second call return at once, including the call from
        // CreateConnectImplAsync's failure path.
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            return;
        }

        base.Dispose();
        _archiveSub.Disconnected -= OnDisconnected;
        _archiveSub.ConnectionsLimit -= OnConnectionsLimit;
        _archiveSub.NoDisks -= OnNoDisks;
        _archiveSub.EndOfRecording -= OnEndOfRecording;
        _archiveSub.NewMedia -= OnNewMedia;
        // The instance owns both the subscription and the server, so disposing it closes the whole
        // connection.
        _archiveSub.Close();
        _messages.Clear();
        _videoChannelBuffer.Clear();
        _audioMessagesQueue.Clear();
        _holes.Clear();
        _server.Close();
    }

    public static async Task<ArchiveConnection> ConnectAsync(ILogger logger, string host, ushort port,
        int channelId, string username, string password, DateTime startPosition, DateTime endPosition,
        bool withAudio, bool isForceFlush, CancellationToken cancellationToken)
    {
        // Once connected, the server is passed to CreateConnectImplAsync, which closes it if
        // setting up the subscription fails.
        var server = new DirectConnectedServer(host, port);
        server.SetCredentials(username, password);

        try
        {
            await server.ConnectAsync(cancellationToken);
        }
        catch (Exception e)
        {
            // Connection failures are wrapped so the pipeline reports them as coming from this
            // block.
            throw new PipelineBlockException(nameof(ArchiveConnection), e);
        }

        return await CreateConnectImplAsync(logger, server, channelId, startPosition, endPosition,
            withAudio, isForceFlush, cancellationToken);
    }

    /// <summary>
    /// Connection approved through the middleware. The approval callback runs fire-and-forget, and
    /// a null session or an error closes the server connection and ends the pending login.
    /// </summary>
    public static async Task<ArchiveConnection> ConnectAsync(ILogger logger, MiddlewareClient middlewareClient,
        string host, ushort port, string inn, int channelId, DateTime startPosition, DateTime endPosition,
        bool withAudio, bool isForceFlush, CancellationToken cancellationToken)
    {
        if (!VideoServerId.TryCreate(inn, out var id))
        {
            throw new ArgumentException("Invalid Inn server", inn);
        }

        // Stands in for server permissions with everything granted.
        var permissions = new PermissionSubscriptionStub();
        // Cancelled by the approval callback on refusal. This ends the server's connect wait
        // without cancelling the caller's token.
        var refused = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // The callback starts the middleware approval on a background task and does not await it;
        // a null session means the request was refused.
        var server = new EnterpriseApprovedServer(host, port, id, () => true,
            (sender, token, cancelToken) => _ = Task.Run(async () =>
            {
                try
                {
                    var session = await middlewareClient.TryAcquireApproveAsync(
                        new MiddlewareVideoAuthRequest(inn, token), cancelToken).ConfigureAwait(false);

                    if (session == null)
                    {
                        sender.Close();
                        refused.Cancel();
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Failed connect video server");
                    sender.Close();
                    refused.Cancel();
                }
            }, cancelToken), permissions);

        try
        {
            await server.ConnectAsync(refused.Token);
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
        }

        // A refused approval ends ConnectAsync without connecting, so the state is checked here.
        if (!server.IsConnected)
        {
            throw new PipelineBlockException(nameof(ArchiveConnection),
                new IOException("Failed connect video server"));
        }

        return await CreateConnectImplAsync(logger, server, channelId, startPosition, endPosition,
            withAudio, isForceFlush, cancellationToken);
    }

    private static async Task<ArchiveConnection> CreateConnectImplAsync(ILogger logger, TelreRexServer server,
        int channelId, DateTime startPosition, DateTime endPosition, bool withAudio, bool isForceFlush,
        CancellationToken cancellationToken)
    {
        var archiveSub = server.Archive.Subscribe(true);
        ArchiveConnection? result = null;
        try
        {
            await archiveSub.ConnectAsync(cancellationToken);

            var playbackSettings = archiveSub.CreatePlaybackSettings();
            // Plays every frame, forward, with record playback only on the requested channel;
            // audio is played only when withAudio is set.
            playbackSettings.Speed = PlaybackSettings.StreamSpeed.AllChannelsAllFrames;
            playbackSettings.Direction = ArchivePlayDirection.Forward;
            playbackSettings.Channels[channelId].IsPlayRecord = true;
            playbackSettings.Channels[channelId].IsPlayAudio = withAudio;
            playbackSettings.Position = startPosition;

            // Flushes storage when the end lies after a point five minutes before the server's
            // current time. Example: with server time 12:00, an end of 11:57 gives diff = +2 min,
            // so a flush is sent, while an end of 11:50 gives −5 min and none is sent.
            var currentServerTime = server.Time + server.TimeOffset;
            var diff = endPosition - currentServerTime.AddMinutes(-5);
            if (isForceFlush && double.IsPositive(diff.TotalMinutes))
            {
                try
                {
                    await server.FlushStorageAsync(cancellationToken);
                }
                catch (Exception e)
                {
                    // A failed flush is logged and does not stop the export.
                    logger.LogError(e, "Failed on flush command");
                }
            }

            result = new ArchiveConnection(logger, server, archiveSub, playbackSettings, startPosition, endPosition);
            // Applying the settings starts playback, so NewMedia events can arrive from here on.
            await archiveSub.ApplyPlaybackSettingsAsync(playbackSettings, cancellationToken);
            return result;
        }
        catch
        {
            // A failed start leaves nothing open: Dispose unhooks the instance's handlers and
            // closes the subscription and the server; before the instance exists, they are closed
            // here.
            if (result != null)
            {
                result.Dispose();
            }
            else
            {
                archiveSub.Close();
                server.Close();
            }

            throw;
        }
    }

    /// <summary>
    /// Cancelling the token ends only this wait, not the connection.
    /// </summary>
    public Task<VideoMessage> WaiFirstVideoPacket(CancellationToken cancellationToken)
    {
        return _firstVideoPacketTask.Task.WaitAsync(cancellationToken);
    }

    /// <summary>
    /// Completes with the first audio message enqueued, which is the one that finds
    /// _lastAudioFrameTimestamp still at MinValue.
    /// </summary>
    public Task<AudioMessage> WaiFirstAudioPacket(CancellationToken cancellationToken)
    {
        return _firstAudioPacketTask.Task.WaitAsync(cancellationToken);
    }

    protected override async Task ProcessAsync(CancellationToken cancellationToken)
    {
        var hasFrames = false;

        // Stop is sent only once, when the server position passes the end. After that, the loop
        // hands on what is queued up to the end, then flushes and exits.
        while (!cancellationToken.IsCancellationRequested)
        {
            // Uses the subscription's current position rather than the timestamps of dequeued
            // messages to decide when to stop.
            if (!_hasStopBeenSent && _archiveSub.CurrentPosition > _endPosition)
            {
                _hasStopBeenSent = true;
                _playbackSettings.Direction = ArchivePlayDirection.Stop;
                await _archiveSub.ApplyPlaybackSettingsAsync(_playbackSettings, cancellationToken);
            }

            // Set by the disconnect, no-disks and connections-limit events, or by a failed
            // Continue; it ends the loop with an exception unless the run is being cancelled.
            if (_hasError)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                throw new InvalidOperationException("Failed connection to video server");
            }

            // Also reached through EndOfRecording, once the messages already queued are handed on.
            // Stopping before any message was dequeued counts as an empty period.
            if (_hasStopBeenSent && _messages.IsEmpty)
            {
                if (!hasFrames)
                {
                    throw new InvalidOperationException("No frames for the selected period");
                }

                // The flush packet is only broadcast when something downstream is connected.
                if (IsOutputConnected)
                {
                    await BroadcastAsync(MediaPacket.CreateFlushPacket, cancellationToken);
                }

                break;
            }

            if (TryDequeue(out var message))
            {
                // What the server plays past the end (before Stop takes effect, or from a later
                // record when the period has none) is not handed on.
                if (message.Timestamp > _endPosition)
                {
                    continue;
                }

                hasFrames = true;

                if (message is VideoMessage video)
                {
                    // The subtitle is fed the export time that PushVideo has just set for this
                    // frame.
                    await PushVideo(video, cancellationToken);
                    await PushSubtitle(video.Timestamp, VideoExportTime, cancellationToken);
                }

                if (message is AudioMessage audio)
                {
                    await PushAudio(audio, cancellationToken);
                }
            }
            else
            {
                // Polls every 50 ms while the queue is empty.
                await Task.Delay(50, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Fills audio time with a packet that carries a duration instead of data. It uses audio stream
    /// index 1 with the last codec type and sample rate, and moves AudioExportTime forward by the
    /// same amount.
    /// </summary>
    private async Task PushSilencePacket(TimeSpan duration, CancellationToken cancellationToken)
    {
        if (duration <= TimeSpan.Zero)
        {
            return;
        }

        var silence = MediaPacket.AllocateEmpty();
        silence.MediaType = AVMediaType.AVMEDIA_TYPE_AUDIO;
        silence.StreamIndex = 1;
        silence.IsSilence = true;
        silence.SilenceDuration = duration;
        silence.AudioCodecType = _lastAudioCodecType;
        silence.SampleRate = _lastAudioSampleRate;

        await PushToOutputAsync(silence, cancellationToken);
        AudioExportTime += duration;
    }

    /// <summary>
    /// The packet is stamped at the current AudioExportTime, which then advances by the estimated
    /// duration; empty or non-native payloads are skipped and do not advance it.
    /// </summary>
    private async Task PushRawAudioPacket(AudioMessage audio, CancellationToken cancellationToken)
    {
        if (audio.Data is SafeNativeMemoryHandle source && source.Size > 0)
        {
            var packet = MediaPacket.Create(source, AudioExportTime);

            if (packet != null)
            {
                packet.MediaType = AVMediaType.AVMEDIA_TYPE_AUDIO;
                packet.StreamIndex = 1;
                packet.AudioCodecType = audio.AudioCodecType;
                packet.SampleRate = audio.SampleRate;

                await PushToOutputAsync(packet, cancellationToken);
                AudioExportTime += GetAudioDuration(audio);
            }
        }
    }

    /// <summary>
    /// Places audio on the export timeline. Audio before the first video frame, and audio at a
    /// sample rate other than the first one seen, is dropped. Queued audio is released only once
    /// the video is 3 seconds ahead of it, and silence is inserted or a message skipped where a
    /// video hole shortened the timeline.
    /// </summary>
    private async Task PushAudio(AudioMessage audio, CancellationToken cancellationToken)
    {
        if (_lastAudioSampleRate <= 0)
        {
            _lastAudioSampleRate = audio.SampleRate;
        }

        // Updated before the drop checks, so silence uses the codec of the latest audio received.
        _lastAudioCodecType = audio.AudioCodecType;

        if (_firstVideoTimestamp == DateTime.MinValue ||
            audio.SampleRate != _lastAudioSampleRate)
        {
            return;
        }

        var audioTimestamp = audio.Timestamp;

        if (_firstAudioTimestamp == DateTime.MinValue)
        {
            // Starts audio at video zero. Example: if the first video is at 10:00:00.000 and the
            // first audio at 10:00:00.300, 300 ms of silence is pushed first; audio at or before
            // the first video frame is dropped until a later message qualifies.
            if (_firstVideoTimestamp < audioTimestamp)
            {
                var silenceDuration = audioTimestamp - _firstVideoTimestamp;
                await PushSilencePacket(silenceDuration, cancellationToken);
            }
            else
            {
                return;
            }

            _firstAudioTimestamp = audioTimestamp;
        }

        _audioMessagesQueue.Enqueue(audio);

        var skipMessage = false;

        while (_audioMessagesQueue.TryPeek(out var message))
        {
            // Example: with the last video at 10:00:05, a message at 10:00:02.5 stays queued,
            // while one at 10:00:01.9 is released.
            if (message.Timestamp > _lastVideoTimestamp.AddSeconds(-3))
            {
                break;
            }

            if (!_audioMessagesQueue.TryDequeue(out message))
            {
                break;
            }

            if (message == null)
            {
                break;
            }

            skipMessage = false;

            // Only the first message that falls inside an unhandled hole is aligned; the hole is
            // then marked found, and later messages in it pass unchanged.
            for (var i = 0; i < _holes.Count; i++)
            {
                var hole = _holes[i];

                if (hole.StartPos > message.Timestamp || hole.EndPos < message.Timestamp)
                {
                    continue;
                }

                if (hole.IsFound)
                {
                    continue;
                }

                // Silence = 1 s − (hole end − message time) − (end of last pushed audio − hole
                // start). Example: for a hole from 10:00:10 to 10:00:20, with the last audio
                // ending at 10:00:10 and a message at 10:00:19.5, this gives 0.5 s of silence, so
                // the message lands 0.5 s before the video frame at the hole end.
                var distance = hole.EndPos - message.Timestamp;

                // default(DateTime) equals MinValue, so before any audio has been pushed the
                // message's own time stands in as the last audio time.
                if (_lastAudioTimestamp == default)
                {
                    _lastAudioTimestamp = message.Timestamp;
                }

                var lastAudioEndTimestamp = _lastAudioTimestamp + _lastAudioLength;
                var gap = lastAudioEndTimestamp - hole.StartPos;
                var silenceDuration = _gapDiff - distance - gap;

                // A negative result means the message lies too far before the hole end to fit into
                // the clipped second, so this one message is dropped.
                if (silenceDuration < TimeSpan.Zero)
                {
                    skipMessage = true;
                }
                else if (silenceDuration > TimeSpan.Zero)
                {
                    await PushSilencePacket(silenceDuration, cancellationToken);
                }

                _holes[i] = (hole.StartPos, hole.EndPos, true);
                break;
            }

            if (!skipMessage)
            {
                // The length is recorded even if PushRawAudioPacket pushes nothing because the
                // payload is empty.
                _lastAudioLength = GetAudioDuration(message);
                await PushRawAudioPacket(message, cancellationToken);
                _lastAudioTimestamp = message.Timestamp;
            }
        }
    }

    /// <summary>
    /// Maps source time to export time. Example: frames at 10:00:00.00 and 10:00:00.04 add 40 ms,
    /// while a jump from there to 10:00:10 records a hole and adds only 1 s.
    /// </summary>
    public async Task PushVideo(VideoMessage video, CancellationToken cancellationToken)
    {
        if (_firstVideoTimestamp == DateTime.MinValue)
        {
            _firstVideoTimestamp = video.Timestamp;
        }

        var videoTimestamp = video.Timestamp;

        if (_lastVideoTimestamp != DateTime.MinValue)
        {
            var distance = videoTimestamp - _lastVideoTimestamp;

            if (distance > _maxTimestampDiff)
            {
                _holes.Add((_lastVideoTimestamp, videoTimestamp, false));
                distance = _gapDiff;
            }

            // The export time advances even when the frame below is not pushed;
            // _lastVideoTimestamp moves only for frames that are pushed.
            VideoExportTime += distance;
        }

        if (video.Data is SafeNativeMemoryHandle source && source.Size > 0)
        {
            var packet = MediaPacket.Create(source, VideoExportTime);

            if (packet != null)
            {
                packet.MediaType = AVMediaType.AVMEDIA_TYPE_VIDEO;
                packet.IsKeyPacket = video.IsKeyFrame;
                packet.VideoCodecType = video.ImageCodecType;

                await PushToOutputAsync(packet, cancellationToken);
                _lastVideoTimestamp = videoTimestamp;
            }
        }
    }

    private static DateTime FloorToSecond(DateTime timestamp)
    {
        // Example: 10:00:05.730 becomes 10:00:05.000.
        return timestamp.AddTicks(-(timestamp.Ticks % TimeSpan.TicksPerSecond));
    }

    /// <summary>
    /// Makes one subtitle per source second. It runs from the export time of the first frame in
    /// that second to that of the first frame in a later second. Example: a frame at 10:00:05.2 at
    /// export 3.0 s, followed by the first frame of 10:00:06 at export 3.9 s, gives a 0.9 s
    /// subtitle for 10:00:05.
    /// </summary>
    private async Task PushSubtitle(DateTime videoTimestamp, TimeSpan videoExportTime, CancellationToken cancellationToken)
    {
        var currentSecond = FloorToSecond(videoTimestamp);

        if (_pendingSubtitle is null)
        {
            _pendingSubtitle = new PendingSubtitle
            {
                SourceTime = currentSecond,
                Start = videoExportTime
            };
            return;
        }

        if (_pendingSubtitle.SourceTime == currentSecond)
        {
            return;
        }

        // If the export time has not moved past the pending start, the pending subtitle is
        // replaced instead of being emitted with a zero or negative length.
        if (videoExportTime <= _pendingSubtitle.Start)
        {
            _pendingSubtitle = new PendingSubtitle
            {
                SourceTime = currentSecond,
                Start = videoExportTime
            };
            return;
        }

        await EmitSubtitleAsync(_pendingSubtitle, videoExportTime, cancellationToken);

        _pendingSubtitle = new PendingSubtitle
        {
            SourceTime = currentSecond,
            Start = videoExportTime
        };
    }

    private async Task EmitSubtitleAsync(PendingSubtitle pending, TimeSpan end, CancellationToken cancellationToken)
    {
        var duration = end - pending.Start;

        if (duration <= TimeSpan.Zero)
        {
            return;
        }

        // The "G" format uses the current culture's general date and long time pattern.
        var packet = MediaPacket.Create(CreateMovTextPacket(pending.SourceTime.ToString("G")), pending.Start);
        if (packet is null)
        {
            return;
        }

        packet.MediaType = AVMediaType.AVMEDIA_TYPE_SUBTITLE;
        // Subtitles go on stream 2, with presentation and decode times both at the start and the
        // duration in ticks.
        packet.StreamIndex = 2;
        packet.Timestamp = pending.Start.Ticks;
        packet.DecompressionTimestamp = pending.Start.Ticks;
        packet.Duration = duration.Ticks;

        await PushToOutputAsync(packet, cancellationToken);
    }

    /// <summary>
    /// Builds a timed-text sample: a 16-bit big-endian byte count followed by the UTF-8 text.
    /// Example: 8 bytes of text give the prefix 0x00 0x08.
    /// </summary>
    private static byte[] CreateMovTextPacket(string text)
    {
        var output = Encoding.UTF8.GetBytes(text);
        var movText = new byte[2 + output.Length];

        movText[0] = (byte)((output.Length >> 8) & 0xFF);
        movText[1] = (byte)(output.Length & 0xFF);
        Array.Copy(output, 0, movText, 2, output.Length);

        return movText;
    }

    private void OnNewMedia(object? sender, global::TelreRex.MediaPacket packet)
    {
        // Media packets that are neither images nor audio are ignored.
        if (packet is TelreRexImage image)
        {
            EnqueueVideo(image);
            return;
        }

        if (packet is TelreRexAudio audio)
        {
            EnqueueAudio(audio);
        }
    }

    private bool TryDequeue([NotNullWhen(true)] out ChannelMessage? message)
    {
        return _messages.TryDequeue(out message);
    }

    /// <summary>
    /// Turns a received audio packet into one or more queued messages; an AAC packet is split into
    /// one message per frame.
    /// </summary>
    private void EnqueueAudio(TelreRexAudio audio)
    {
        void InternalEnqueueAudio(AudioMessage message)
        {
            // Keeps the queue in time order. A message stamped earlier than the last audio is
            // moved to 10 ms after it.
            if (_lastAudioFrameTimestamp > message.Timestamp)
            {
                message.Timestamp = _lastAudioFrameTimestamp.AddMilliseconds(10);
            }

            if (_lastAudioFrameTimestamp == DateTime.MinValue)
            {
                _firstAudioPacketTask.TrySetResult(message);
            }

            _lastAudioFrameTimestamp = audio.Timestamp;
            _messages.Enqueue(message);
        }

        if (audio.AudioCodecType is AudioCodecType.AAC)
        {
            var offset = audio.Data.Offset;
            var size = audio.Data.Count;
            var startTimestamp = audio.Timestamp;
            var segmentOffset = TimeSpan.Zero;

            // Each pass reads one frame at the current offset, stores its bytes through
            // SetDataFromBytes, and moves the offset forward by four plus the returned length.
            while (offset < audio.Data.Offset + size)
            {
                var subAudio = new AudioMessage
                {
                    Timestamp = audio.Timestamp,
                    ChannelId = audio.ChannelID,
                    Server = _server.Settings.Inn,
                    KeyFrameIdx = audio.KeyFrameIdx,
                    SampleRate = audio.SampleRate,
                    SequenceID = audio.PlayerSequenceID,
                    AudioCodecType = audio.AudioCodecType.Convert(),
                    Offset = audio.Data.Offset
                };

                var length = AacContainerPacketParser.GetAacMessageSize(offset, audio.Data.Array!, subAudio.SetDataFromBytes);

                segmentOffset += GetAudioDuration(subAudio);
                // Each frame is stamped at the packet time plus the summed durations of this and
                // all earlier frames. Example: frames lasting 20 ms and 25 ms get start + 20 ms
                // and start + 45 ms.
                subAudio.Timestamp = startTimestamp + segmentOffset;

                InternalEnqueueAudio(subAudio);
                offset += 4 + length;
            }
        }
        else
        {
            var message = new AudioMessage
            {
                Data = FrameDataFactory.FromBytes(audio.Data),
                Timestamp = audio.Timestamp,
                ChannelId = audio.ChannelID,
                Server = _server.Settings.Inn,
                KeyFrameIdx = audio.KeyFrameIdx,
                SampleRate = audio.SampleRate,
                SequenceID = audio.PlayerSequenceID,
                AudioCodecType = audio.AudioCodecType.Convert(),
                DataBytes = audio.Data.Array ?? Array.Empty<byte>(),
                Offset = audio.Data.Offset
            };

            InternalEnqueueAudio(message);
        }
    }

    /// <summary>
    /// Builds a video message from a received image, numbering frames within each key-frame group,
    /// forcing timestamps forward, and feeding frame-rate detection.
    /// </summary>
    private void EnqueueVideo(TelreRexImage image)
    {
        // NOTE: wait the first key frame
        if (_firstFrameTimestamp == DateTime.MinValue && !image.IsKeyFrame)
        {
            return;
        }

        var video = new VideoMessage
        {
            Data = FrameDataFactory.FromBytes(image.Data),
            Timestamp = image.Timestamp,
            ChannelId = image.ChannelID,
            Server = _server.Settings.Inn,
            KeyFrameIdx = image.KeyFrameIdx,
            IsInvertedColors = image.IsInvertedColors,
            IsKeyFrame = image.IsKeyFrame,
            SequenceID = image.PlayerSequenceID,
            ImageCodecType = image.ImageCodecType.Convert()
        };

        // Example: for K, P, P, K, the delta indices are 0, 1, 2, 0; each key frame also
        // increments the KeyFrameIdx taken from the source.
        _lastDeltaVideoIndex++;

        if (video.IsKeyFrame)
        {
            _lastDeltaVideoIndex = 0;
            video.KeyFrameIdx++;
        }

        video.DeltaFrameIndex = _lastDeltaVideoIndex;

        // A frame stamped before the previous one is moved to 10 ms after it, so PushVideo never
        // sees time go backwards.
        if (_lastFrameTimestamp > video.Timestamp)
        {
            video.Timestamp = _lastFrameTimestamp.AddMilliseconds(10);
        }

        _videoImageIndex++;

        if (_firstFrameTimestamp == DateTime.MinValue && video.IsKeyFrame)
        {
            _firstFrameTimestamp = video.Timestamp;
        }

        // Called for every frame until detection succeeds, so non-key frames count toward the
        // frame-rate buffer as well.
        if (TryToInitialize(image) && video.IsKeyFrame)
        {
            _firstVideoPacketTask.TrySetResult(video);
        }

        _messages.Enqueue(video);
        _lastFrameTimestamp = video.Timestamp;
    }

    /// <summary>
    /// Buffers frame timestamps until they span the shorter of the export period and 5 seconds, or
    /// until 1000 frames are held, then computes AvgFps once and frees the buffer. Example: a
    /// 3-second period needs a 3-second span.
    /// </summary>
    private bool TryToInitialize(TelreRexImage image)
    {
        if (_fpsDetected)
        {
            return true;
        }

        // If the period is zero or negative, the required span is not positive, so detection runs
        // on the first frame and yields 0.
        var requiredBufferDuration =
            TimeSpan.FromSeconds(Math.Min((_endPosition - _startPosition).TotalSeconds, 5));

        _videoChannelBuffer.Add(new VideoChannelMessage(image.Timestamp, image.IsKeyFrame));
        var duration = GetBufferDuration(_videoChannelBuffer);

        if (duration < requiredBufferDuration && _videoChannelBuffer.Count < 1000)
        {
            return false;
        }

        AvgFps = CalculateFrameRate(_videoChannelBuffer);
        _fpsDetected = true;
        _videoChannelBuffer.Clear();
        _videoChannelBuffer.TrimExcess();

        if (AvgFps <= 0d)
        {
            _logger.LogWarning("Failed to detect source fps, falling back to default");
        }

        return true;

        TimeSpan GetBufferDuration(List<VideoChannelMessage> buffer)
        {
            return buffer.Count == 0 ? TimeSpan.Zero : buffer[^1].Timestamp - buffer[0].Timestamp;
        }

        double CalculateFrameRate(List<VideoChannelMessage> buffer)
        {
            if (buffer.Count < 2)
            {
                return 0;
            }

            // Measures between the first and last key frames in the buffer, and uses the whole
            // buffer when there are fewer than two. Example: key frames at indexes 0 and 50 that
            // are 2.0 s apart give 40 ms per frame, which is 25 fps.
            var from = buffer.FindIndex(x => x.IsKeyFrame);
            var to = buffer.FindLastIndex(x => x.IsKeyFrame);

            if (from < 0 || to <= from)
            {
                from = 0;
                to = buffer.Count - 1;
            }

            var intervalsCount = to - from;
            var totalMilliseconds = (buffer[to].Timestamp - buffer[from].Timestamp).TotalMilliseconds;

            if (intervalsCount <= 0 || totalMilliseconds <= 0)
            {
                return 0;
            }

            var avgMs = totalMilliseconds / intervalsCount;

            return Math.Round(1000.0 / avgMs, 2);
        }
    }

    private static TimeSpan GetAudioDuration(AudioMessage audio)
    {
        // A null payload counts as zero bytes and so gives zero duration.
        return GetAudioDuration(audio.Data?.Size ?? 0, audio.SampleRate, audio.AudioCodecType);
    }

    /// <summary>
    /// Estimates duration from the payload size and a per-codec sample count. Example: 160 bytes of
    /// PCM_ALAW at 8000 Hz give 160 samples, which is 20 ms. QCELP is always taken as 1024
    /// samples.
    /// </summary>
    private static TimeSpan GetAudioDuration(int byteLength, int sampleRate, CodecType codecType)
    {
        if (byteLength <= 0 || sampleRate <= 0)
        {
            return TimeSpan.Zero;
        }

        // Integer division drops partial frames. Example: 65 bytes of GSM6_10 make one 33-byte
        // frame, which is 160 samples. Unlisted codecs are taken as 2 bytes per sample, so 320
        // bytes at 8000 Hz give 20 ms.
        var sampleCount = codecType switch
        {
            CodecType.CodecName_QCELP => 1024,
            CodecType.CodecName_MP3 or CodecType.CodecName_AAC_ => byteLength,
            CodecType.CodecName_PCM_ALAW or CodecType.CodecIdPcmMulaw => byteLength,
            CodecType.CodecName_ADPCM_IMA_WAV_ or CodecType.CodecIdAdpcmG726_16 => byteLength * 8 / 2,
            CodecType.CodecName_ADPCM_MS or CodecType.CodecIdAdpcmG726_24 => byteLength * 8 / 3,
            CodecType.CodecName_ADPCM_G721 => byteLength * 8 / 4,
            CodecType.CodecName_ADPCM_G726_ => byteLength * 8 / 5,
            CodecType.CodecName_GSM6_10_ => byteLength / 33 * 160,
            CodecType.CodecName_G729 => byteLength / 10 * 80,
            _ => byteLength / 2
        };

        return TimeSpan.FromSeconds(sampleCount / (double)sampleRate);
    }

    /// <summary>
    /// These handlers only set flags; ProcessAsync acts on them on its next pass.
    /// </summary>
    private void OnDisconnected(object? sender, DisconnectedEventArgs e)
    {
        _hasError = true;
    }

    private void OnNoDisks(object? sender, EventArgs e)
    {
        _hasError = true;
    }

    /// <summary>
    /// Reuses the stop flag, so ProcessAsync drains what is queued and then finishes, without
    /// sending a Stop direction.
    /// </summary>
    private void OnEndOfRecording(object? sender, EventArgs e)
    {
        _hasStopBeenSent = true;
    }

    private void OnConnectionsLimit(object? sender, EventArgs e)
    {
        _hasError = true;
    }

    private void Continue()
    {
        try
        {
            // A failure here sets the error flag, which ends ProcessAsync, instead of propagating
            // to the queue that called it.
            _archiveSub.Continue();
        }
        catch (Exception)
        {
            _hasError = true;
        }
    }

    private void Pause()
    {
        _archiveSub.Pause();
    }

    private record VideoChannelMessage(DateTime Timestamp, bool IsKeyFrame);

    /// <summary>
    /// Reports a fixed set of full permissions and never raises PermissionsChanged.
    /// </summary>
    private class PermissionSubscriptionStub : IPermissionsSubscription
    {
        public event Action<IServerPermissions>? PermissionsChanged
        {
            add { }
            remove { }
        }

        public IServerPermissions Permissions { get; } = CreateServerPermissions();

        private static ServerPermissions CreateServerPermissions()
        {
            var serverPermissions = new Permissions
            {
                CanConnect = true,
                CanSetup = true,
                CanPlayArchive = true,
                CanControl = true
            };

            var channelPermission = new ChannelPermissions(true, true, true, true, serverPermissions);

            // All 128 channel entries share the same permission object.
            var channelPermissions = Enumerable.Repeat(channelPermission, 128).ToList();

            return new ServerPermissions(serverPermissions, serverPermissions, channelPermissions, AccessLevel.MaxUserLevel, 0);
        }
    }
}
