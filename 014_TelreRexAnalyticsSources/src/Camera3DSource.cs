/*
 * Pulls an RTSP stream from a depth camera and turns it into paired colour and depth frames. The
 * first QueryFrame on a closed source starts a background loop. That loop connects, waits out a
 * retry delay, receives frames until the connection ends or Dispose cancels it, and then tries
 * again. Each received video frame is decoded to a colour image, and its SEI segment to a depth
 * image; only complete pairs enter a bounded queue. The receive callback fills that queue and
 * QueryFrame empties it, and both also touch the statistics, while connection state is guarded by
 * _stateSyncRoot.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Sources.Rtsp;
using RtspClientSharp;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;
using RtspClientSharp.Rtsp;
#pragma warning disable IDE0130 // Пространство имен не соответствует структуре папок

namespace TelreRex.Analytics.Sources;

// 022's TelreRex.ImageCodecType would be found first, in the enclosing namespace TelreRex.
using ImageCodecType = global::TelreRex.Analytics.Core.ImageCodecType;

/// <summary>
/// Connection state lives in State, and frames leave only through QueryFrame; Dispose stops the
/// receive loop before the decoders are released.
/// </summary>
[UriVideoSource("camera3d")]
[UsedImplicitly]
public class Camera3DSource : VideoSourceBase, I3DSource
{
    #region Attributes

    private readonly ConnectionParameters _connectionParameters;
    /// <summary>
    /// Trimming starts once more than this many packets wait, so with the new packet up to 11 can
    /// be held.
    /// </summary>
    private const int QueueSize = 10;
    /// <summary>
    /// Set under _decoderSyncRoot by Dispose, so a frame callback still in flight skips decoding
    /// instead of using released decoders.
    /// </summary>
    private bool _videoDecoderDisposed;
    /// <summary>
    /// Either 0 or 1, swapped atomically so a second Dispose returns at once.
    /// </summary>
    private int _disposed;
    private readonly CancellationTokenSource _lifeTime;
    private Task? _receivingTask;
    /// <summary>
    /// Packets dropped by queue trimming; reported through Statistics on each dequeue.
    /// </summary>
    private int _countDroppedFrame = 0;

    private readonly ConcurrentQueue<MediaCamera3DPacket> _decodedFrames = new();
    private readonly object _decoderSyncRoot = new();
    private readonly RtspDecoder _videoDecoder = new(ProcessorSource.Cpu);
    private readonly DepthDecoder _depthDecoder = new();
    /// <summary>
    /// Restarted at each connect attempt; its elapsed time sets how long the next attempt waits.
    /// </summary>
    private Stopwatch _lastConnectTime = new();
    private readonly object _stateSyncRoot = new();
    private RtspSourceState _state = RtspSourceState.Closed;
    private int _keyFrameIdReceived = 0;
    #endregion


    #region Constructors

    public Camera3DSource([NotNull] SourceSection sourceConfiguration) :
        base(sourceConfiguration.Uri, sourceConfiguration.Uri)
    {
        Uri = new Uri(sourceConfiguration.Uri);
        if (Uri is null) throw new ArgumentNullException(nameof(Uri));
        var builder = new UriBuilder(Uri);
        // The URL is rebuilt without user info, and a URI with no explicit port gets 554.
        var url = $"rtsp://{builder.Host}:{(builder.Port > 0 ? builder.Port : 554)}{builder.Path}{builder.Query}";
        // Credentials are sent only when both the user name and the password are non-empty.
        // The user info keeps its escapes (a slash in a password is stored as %2F), so both parts
        // are unescaped before they are sent.
        var useCreds = !string.IsNullOrEmpty(builder.UserName) && !string.IsNullOrEmpty(builder.Password);
        _connectionParameters = useCreds
            ? new ConnectionParameters(new Uri(url), new NetworkCredential(Uri.UnescapeDataString(builder.UserName), Uri.UnescapeDataString(builder.Password)))
            : new ConnectionParameters(new Uri(url));

        _connectionParameters.ReceiveTimeout = TimeSpan.FromSeconds(7);
        _connectionParameters.ConnectTimeout = TimeSpan.FromSeconds(15);

        _lifeTime = new CancellationTokenSource();
    }

    #endregion
    

    #region Implementation of I3DSource

    /// <summary>
    ///     Кадр, отправленный в очередь на склейку.
    /// </summary>
    public int FrameID { get; private set; }

    /// <summary>
    ///     Номер ключевого кадра, связанного с этим кадром.
    /// </summary>
    public int KeyFrameID { get; private set; }

    #endregion
    

    #region Implementation of VideoSourceBase

    public override void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
            return;

        // Cancelling first lets the receive loop leave its await and run its cleanup, which is
        // then waited for before the decoders go.
        _lifeTime.Cancel();

        //ждем останова
        _receivingTask?.GetAwaiter().GetResult();

        // Taking the lock makes a callback that is already decoding finish before the decoders are
        // disposed.
        lock (_decoderSyncRoot)
        {
            _videoDecoderDisposed = true;
            _videoDecoder.Dispose();
            _depthDecoder.Dispose();
        }
        
        Statistics.Clear();

        _decodedFrames.Clear();

        _lifeTime.Dispose();
    }

    public override VideoFrame? QueryFrame()
    {
        // The check and the start share one lock, and the loop sets Connecting synchronously
        // before its first await, so repeated calls while connecting do not start a second loop;
        // the call that starts it returns null.
        lock (_stateSyncRoot)
        {
            if (State == RtspSourceState.Closed)
            {
                _receivingTask = ConnectAndReceivingRoutineAsync(_lifeTime.Token);
                return null;
            }
        }

        // An empty queue, for example while connecting or when the camera is slower than the
        // caller, gives null.
        if (!_decodedFrames.TryDequeue(out var packet))
            return null;

        UpdateStatistics();

        Statistics.CountQueue = _decodedFrames.Count;
        Statistics.CountDisposedFrames = _countDroppedFrame;
        // Counts frames handed out, not frames received, so dropped packets leave no gap in the
        // ids.
        FrameID++;
        
        //определим текущий опорный кадр
        if (packet.IsKeyFrame)
        {
            KeyFrameID = packet.KeyFrameID;
        }

        // The packet's images move into the returned frame and are not disposed here.
        return new VideoFrame(packet.Color, packet.Depth)
        {
            ID = FrameID, Timestamp = packet.Timestamp,
            SourceImage = GetCompressedData(packet)
        };
    }

    private static CompressedData GetCompressedData(MediaCamera3DPacket packet) => new CompressedData
    {
        Data = packet.RawData,
        ImageCodecType = packet.CodecType,
        IsInvertedColors = false,
        IsKeyFrame = packet.IsKeyFrame,
        IsSubstream = false,
        KeyFrameIdx = packet.KeyFrameID,
        Timestamp = packet.Timestamp
    };

    #endregion
    

    #region Implementation

    /// <summary>
    /// Each pass of the loop is one connect-and-receive cycle. The loop ends on cancellation, when
    /// the state is found not Closed, or when a connection attempt fails; after a failure the state
    /// returns to Closed and the next QueryFrame starts a new loop.
    /// </summary>
    private async Task ConnectAndReceivingRoutineAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            lock (_stateSyncRoot)
            {
                if (State != RtspSourceState.Closed)
                {
                    break;
                }

                State = RtspSourceState.Connecting;
            }

            // Disposed at the end of every pass, including on break, so the state goes back to
            // Closed and the next pass or QueryFrame may reconnect.
            using var stateToken = new DisposableToken(() =>
            {
                lock (_stateSyncRoot)
                {
                    State = RtspSourceState.Closed;
                }
            });

            // Если переподключение было недавно, то ждем
            var retryDelay = ConnectionRetryDelay - _lastConnectTime.Elapsed;
            // Attempts are spaced by at least ConnectionRetryDelay: if the last one started 1.5 s
            // ago, this waits 2.5 s. The first attempt does not wait, since the stopwatch has
            // never been started.
            if (_lastConnectTime.IsRunning && retryDelay > TimeSpan.Zero)
            {
                try
                {
                    await Task.Delay(retryDelay, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation during the wait ends the loop.
                    break;
                }
            }

            _lastConnectTime = Stopwatch.StartNew();

            var connectionResult = await TryConnectAsync(_connectionParameters, Logger, cancellationToken);
            // Counts every attempt, whether or not it connected.
            Statistics.CountReconnect++;

            if (connectionResult is null)
            {
                break;
            }

            lock (_stateSyncRoot)
            {
                State = RtspSourceState.Open;
            }

            // Handlers are attached only once the state is Open, and they are detached in the
            // finally before the client is disposed.
            connectionResult.FrameReceived += OnFrameReceived;
            connectionResult.Disconnected += OnDisconnected;

            StatisticsTime.Restart();

            try
            {
                await connectionResult.LivePlayAsync(true, cancellationToken);
                await connectionResult.ReceiveAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // нормальное завершение
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Camera3D source error on receive");
            }
            finally
            {
                connectionResult.Disconnected -= OnDisconnected;
                connectionResult.FrameReceived -= OnFrameReceived;
                connectionResult.Dispose();

                // Frames from the ended connection are dropped with their images, so a reconnect
                // does not serve stale frames.
                while (_decodedFrames.TryDequeue(out var stale))
                {
                    stale.Color?.Dispose();
                    stale.Depth?.Dispose();
                }

                Statistics.Zero();
            }
        }
    }

    /// <summary>
    /// Forwards the client's Disconnected as ConnectionFailed; the receive loop itself reconnects
    /// when ReceiveAsync returns.
    /// </summary>
    private void OnDisconnected(object? sender, EventArgs e)
    {
        ConnectionFailed?.Invoke(this, e);
    }

    private static readonly TimeSpan ConnectionRetryDelay = TimeSpan.FromSeconds(4);

    /// <summary>
    /// Returns a connected client, or null when connecting throws for any reason, cancellation
    /// included; the failed client is logged and disposed.
    /// </summary>
    private static async Task<RtspClient?> TryConnectAsync(ConnectionParameters connectionParameters, ILogger? logger,
        CancellationToken cancellationToken)
    {
        var rtspClient = new RtspClient(connectionParameters, null, logger);
        try
        {
            await rtspClient.ConnectAsync(cancellationToken);
            return rtspClient;
        }
        catch (InvalidCredentialException ex)
        {
            logger?.LogError($"{ex.Message}");
        }
        catch (RtspClientException ex)
        {
            logger?.LogError($"{ex}");
        }
        catch (Exception ex)
        {
            logger?.LogError($"{ex.Message}");
        }

        rtspClient.Dispose();
        return null;
    }
    
    /// <summary>
    /// Age of the oldest queued packet relative to time: with time at 10.5 s and the oldest packet
    /// at 10.2 s, this gives 300 ms. It is zero when nothing is queued.
    /// </summary>
    private TimeSpan Lag(DateTime time)
    {
        if (_decodedFrames.TryPeek(out var packet))
        {
            var queue = _decodedFrames;
            return queue is not null && queue.Count > 0
                ? time - packet.Timestamp
                : TimeSpan.Zero;
        }

        return TimeSpan.Zero;
    }

    /// <summary>
    /// Called for every raw frame the RTSP client receives. Non-video frames are ignored, and a
    /// decoding exception drops the frame without a trace.
    /// </summary>
    private protected void OnFrameReceived(object? sender, RawFrame frame)
    {
        if (frame is not RawVideoFrame videoFrame)
            return;

        UpdateSourceFps();

        DepthColorPacket? decoded = null;

        try
        {
            DecodingTime.Start();

            // Decoding is serialized with Dispose through _decoderSyncRoot.
            lock (_decoderSyncRoot)
            {
                if (_videoDecoderDisposed)
                {
                    decoded = null;
                }
                else
                {
                    var colorFrame = _videoDecoder.Decode(videoFrame);

                    // Depth comes only from an H.264 frame's SEI segment; other codecs give no
                    // depth, so their frames never form a pair.
                    RasterImage? depthFrame = frame is RawH264Frame h264Frame
                        ? _depthDecoder.Decode(h264Frame.SeiSegment)
                        : null;

                    // Both images are needed; a half result is disposed at once.
                    if (colorFrame is not null && depthFrame is not null)
                        decoded = new DepthColorPacket
                        {
                            ColorFrame = colorFrame,
                            DepthFrame = depthFrame
                        };
                    else
                    {
                        colorFrame?.Dispose();
                        depthFrame?.Dispose();
                    }
                }
            }
                       
            DecodingTime.Stop();
        }
        catch (Exception)
        {
            return;
        }

        if (decoded is null)
            return;

        // Counted only for decoded frames, so a key frame that fails to decode does not start a
        // new id.
        if (IsKeyFrame(frame))
            _keyFrameIdReceived++;

        #region Диагностика

        // Measured before the new packet is queued, against the oldest packet still waiting.
        Statistics.RealTimeLag = Lag(frame.Timestamp);

        #endregion


        // пребываем в раздражении, если наполняется очередь
        while (_decodedFrames.Count > QueueSize)
        {
            // The oldest packets are dropped first, with their images.
            if (_decodedFrames.TryDequeue(out var drop))
            {
                drop.Color?.Dispose();
                drop.Depth?.Dispose();
            }

            _countDroppedFrame++;
        }

        //положим в очередь
        _decodedFrames.Enqueue(new MediaCamera3DPacket(
            videoFrame.Timestamp,
            decoded.ColorFrame,
            decoded.DepthFrame,
            IsKeyFrame(frame),
            _keyFrameIdReceived,
            GetCodecType(frame),
            FramePrepareSelector.Make(videoFrame)));
    }

    /// <summary>
    /// Only H.264 and H.265 I-frames and every JPEG frame count as key frames.
    /// </summary>
    private static bool IsKeyFrame(RawFrame frame) => frame switch
    {
        RawH265IFrame => true,
        RawH264IFrame => true,
        RawJpegFrame => true,
        _ => false
    };

    /// <summary>
    /// Codecs outside these three map to the enum's default value.
    /// </summary>
    private static ImageCodecType GetCodecType(RawFrame frame) => frame switch
    {
        RawH264Frame => ImageCodecType.H264,
        RawH265Frame => ImageCodecType.Hevc,
        RawJpegFrame => ImageCodecType.Jpeg,
        _ => default,
    };

    /// <summary>
    /// Setting the state also updates IsOpen, which is true only for Open; every shown write holds
    /// _stateSyncRoot.
    /// </summary>
    private RtspSourceState State
    {
        get => _state;
        set
        {
            _state = value;
            IsOpen = _state == RtspSourceState.Open;
        }
    }

    public Uri Uri { get; }
    /// <summary>
    /// Pairs the colour and depth images decoded from one RTSP frame; Dispose releases both.
    /// </summary>
    public class DepthColorPacket : IDisposable
    {
        internal RasterImage? ColorFrame { get; init; }

        internal RasterImage? DepthFrame { get; init; }

        public void Dispose()
        {
            ColorFrame?.Dispose();
            DepthFrame?.Dispose();
        }
    }

    #endregion

    #region Nested type: RtspSourceState

    private enum RtspSourceState
    {
        Connecting,
        Open,
        Closed
    }

    #endregion

    #region Events

    public event EventHandler? ConnectionFailed;

    #endregion
}
