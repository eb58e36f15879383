/*
 * Plays a time range of a TelreRex server archive as a pull-based video source, driven by a small
 * state machine guarded by _syncRoot. Callers poll QueryFrame. While Playing, it dequeues a media
 * packet from the connection, decodes video and audio into a TelreRexFrame and records its
 * timestamp. While Closed, it starts a background ConnectAsync at most once per attempt interval.
 * ChangePosition seeks an open connection on a background task, or reconnects at the requested
 * time when closed. Reaching End, a stopped connection or a lost connection raises StreamEnded,
 * and after a loss the next poll in Closed reconnects from the last recorded position.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Exceptions;
using TelreRex.Analytics.Core.Types;
using ImageCodecType = TelreRex.Analytics.Core.ImageCodecType;
using ProtocolImageCodecType = TelreRex.ImageCodecType;

namespace TelreRex.Analytics.Sources.TelreRex;

// 022's TelreRex.ImageCodecType would be found first, in the enclosing namespace TelreRex.
using ImageCodecType = global::TelreRex.Analytics.Core.ImageCodecType;

#region TelreRexArchiveSource

/// <summary>
/// Архивный видеопоток из TelreRex сервера
/// </summary>
[UriVideoSource("telrerexarchive")]
[UsedImplicitly]
public class TelreRexArchiveSource : VideoSourceBase, IFileSource
{
    #region Public members

    /// <inheritdoc />
    public event Action<IFileSource> StreamEnded;

    /// <summary>
    /// Время начала периода отображения архива
    /// </summary>
    public DateTime Start { get; }

    /// <summary>
    /// Время окончания периода отображения архива
    /// </summary>
    public DateTime End { get; }

    /// <summary>
    /// Продолжительность воспроизведения архива
    /// </summary>
    public TimeSpan Duration { get; }

    /// <inheritdoc />
    int IFileSource.FrameCount => 0;

    /// <inheritdoc />
    long IFileSource.Timestamp => 0;

    /// <inheritdoc />
    double IFileSource.FPS => 0;

    /// <summary>
    /// Идентификатор источника и амретры открытия
    /// </summary>
    public VideoArchiveSourceUri Uri { get; }

    #endregion

    #region Private members

    /// <summary>
    /// Lifecycle of the source; the State setter derives IsOpen from it, and the background tasks
    /// check it again after each await so that a Dispose or close in the meantime wins.
    /// </summary>
    private enum StateArchiveSource
    {
        /// <summary>
        /// A ConnectAsync task is running; QueryFrame returns null and ChangePosition is ignored
        /// until it reaches Playing or Closed.
        /// </summary>
        Connecting,

        /// <summary>
        /// Установление позиции
        /// </summary>
        Positioning,

        /// <summary>
        /// Штатная работа
        /// </summary>
        Playing,

        /// <summary>
        /// Достингут конец архива
        /// </summary>
        EndOfArchive,

        /// <summary>
        /// Закрыт
        /// </summary>
        Closed,

        /// <summary>
        /// Уничтожен
        /// </summary>
        Disposed,
    }

    /// <summary>
    /// Upper bound for a single connect or seek call, linked with _lifeTime so that Dispose also
    /// aborts the wait.
    /// </summary>
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(8);

    /// <summary>
    /// Measured from _connectionAttemptTime, which is taken when an attempt starts, so an attempt
    /// that fails at once is retried about 8 seconds after it began.
    /// </summary>
    private static readonly TimeSpan
        ConnectionAttemptsMinInterval = TimeSpan.FromSeconds(8); //интервал между попытками установления соединения

    /// <summary>
    /// Cancelled once in Dispose; every connect, seek and stop call observes it.
    /// </summary>
    private readonly CancellationTokenSource _lifeTime = new();
    /// <summary>
    /// Guards State, Connection, _currentPosition, _connectionAttemptTime and the frame counters
    /// across QueryFrame, ChangePosition, the background tasks and the Disconnected handler.
    /// </summary>
    private readonly object _syncRoot = new();
    /// <summary>
    /// Starting in Closed, with _connectionAttemptTime at its default value, makes the first
    /// QueryFrame start a connection immediately.
    /// </summary>
    private StateArchiveSource _state = StateArchiveSource.Closed;

    private readonly VideoSourcePreferences _preferences = VideoSourcePreferences.Default;

    /// <summary>
    /// Assigned only in ConnectAsync under the lock, together with the switch to Playing, and
    /// cleared in Close_ThreadUnsafe, so it is non-null whenever State is Playing.
    /// </summary>
    private TelreRexArchiveConnection Connection { get; set; }

    private readonly TelreRexDecoder _videoDecoder = new(ProcessorSource.CPU);
    private readonly DalviNixDecoder _audioDecoder = new();

    private DateTime _connectionAttemptTime;
    /// <summary>
    /// Timestamp of the last delivered frame, or the requested seek target; a reconnect from Closed
    /// resumes here.
    /// </summary>
    private DateTime _currentPosition;

    private StateArchiveSource State
    {
        get => _state;
        set
        {
            _state = value;
            // Positioning and EndOfArchive still count as open, so a seek or a paused end does not
            // report the source as closed.
            IsOpen = value is StateArchiveSource.Playing or StateArchiveSource.Positioning
                or StateArchiveSource.EndOfArchive;
        }
    }

    /// <summary>
    /// Frame IDs restart after each completed seek. KeyFrameID keeps the counter value of the
    /// latest key frame, e.g. key frames at counts 1 and 4 give KeyFrameIdx 1,1,1,4,4 for frames 1
    /// to 5.
    /// </summary>
    private int FramesCounter { get; set; }

    private int KeyFrameID { get; set; }

    #endregion

    #region Initialization

    /// <summary>
    /// Совместимый конструктор
    /// </summary>
    /// <param name="sourceConfiguration"></param>
    /// <exception cref="T:System.ArgumentNullException"></exception>
    public TelreRexArchiveSource(SourceSection sourceConfiguration) : this(
        new VideoArchiveSourceUri(new Uri(sourceConfiguration.Uri), 7000))

    {
        var oldUri = new Uri(sourceConfiguration.Uri);
        if (oldUri == null)
            throw new ArgumentNullException("uri");
    }

    #endregion

    #region Constructor

    internal TelreRexArchiveSource(VideoArchiveSourceUri uri) : base(uri.Marker)
    {
        Uri = uri;
        Start = Uri.StartTime;
        End = Uri.EndTime;
        // For example, an archive range from 10:00 to 10:30 gives a Duration of 30 minutes, and
        // playback begins at 10:00 because _currentPosition starts at Start.
        Duration = End - Start;
        _currentPosition = Start;
    }

    #endregion

    /// <summary>
    /// Repeated calls return early once State is Disposed. Cancelling first makes pending
    /// background awaits give up, and Disposed makes a finishing ConnectAsync dispose the
    /// connection it just opened.
    /// </summary>
    public override void Dispose()
    {
        lock (_syncRoot)
        {
            if (State == StateArchiveSource.Disposed)
                return;
            _lifeTime.Cancel();
            Close_ThreadUnsafe();
            State = StateArchiveSource.Disposed;
            Statistics.Clear();
        }

        // The decoders are released outside the lock, after State is Disposed, so QueryFrame can
        // no longer reach TryProcessPacket.
        _videoDecoder.Dispose();
        _audioDecoder.Dispose();
        _lifeTime.Dispose();
    }

    /// <summary>
    /// The caller must hold _syncRoot. The handler is detached before disposal so that this source
    /// no longer reacts to that connection's Disconnected event.
    /// </summary>
    private void Close_ThreadUnsafe()
    {
        if (Connection is not null)
        {
            Connection.Disconnected -= Connection_Disconnected;
            Connection.Dispose();
            Connection = null;
        }
        
        Statistics.Zero();
        State = StateArchiveSource.Closed;
    }

    #region QueryFrame

    /// <inheritdoc />
    public override VideoFrame QueryFrame()
    {
        //чтение кадра/пакета
        lock (_syncRoot)
        {
            // Connecting, Positioning, EndOfArchive and Disposed fall through and yield null
            // without side effects.
            switch (State)
            {
                case StateArchiveSource.Playing:

                    var conn = Connection;
                    if (conn.TryDequeue(out TelreRexMediaPacket packet))
                    {
                        // A packet that fails to decode is dropped, and the position and counters
                        // stay unchanged.
                        if (!TryProcessPacket(packet, out var frame))
                            return null;

                        _currentPosition = frame.Timestamp;
                        // A frame past End is still returned, e.g. with End at 10:30:00 a frame
                        // stamped 10:30:00.040 is delivered, the stop is sent and the state
                        // becomes EndOfArchive.
                        if (frame.Timestamp > End)
                        {
                            Stop(conn);
                            State = StateArchiveSource.EndOfArchive;
                            // StreamEnded subscribers here run while _syncRoot is held.
                            StreamEnded?.Invoke(this);
                        }
                        return frame;
                    }

                    //Пакет не получили - если подключение остановлено, архив закончился
                    if (conn.IsStopped)
                    {
                        // An empty queue on a stopped connection means the server has no more
                        // data; the state change means the event fires only once.
                        State = StateArchiveSource.EndOfArchive;
                        StreamEnded?.Invoke(this);
                    }

                    break;

                case StateArchiveSource.Closed:
                    //Пытаемся переподключиться заново
                    if (DateTime.Now - _connectionAttemptTime > ConnectionAttemptsMinInterval)
                    {
                        State = StateArchiveSource.Connecting;
                        // Fire-and-forget; ConnectAsync handles its own failures and moves back to
                        // Closed when no connection results.
                        _ = Task.Run(() => ConnectAsync(_currentPosition, DefaultTimeout));
                    }

                    break;
            }
        }

        return null;
    }

    #endregion
    
    #region ChangePosition

    /// <summary>
    /// Перемотка архива 
    /// </summary>
    /// <param name="position"></param>
    public void ChangePosition(DateTime position)
    {
        lock (_syncRoot)
        {
            switch (State)
            {
                case StateArchiveSource.Playing:
                case StateArchiveSource.EndOfArchive:
                    // Switching state first stops QueryFrame from draining packets of the old
                    // position while the seek runs.
                    State = StateArchiveSource.Positioning;
                    _currentPosition = position;
                    _ = Task.Run(async () =>
                    {
                        TelreRexArchiveConnection conn;
                        lock (_syncRoot)
                        {
                            // The state may have changed between scheduling and running, for
                            // example by Dispose or a lost connection.
                            if (State != StateArchiveSource.Positioning)
                                return;
                            conn = Connection;
                        }

                        {
                            using var timeout = new CancellationTokenSource(DefaultTimeout);
                            using var cts =
                                CancellationTokenSource.CreateLinkedTokenSource(timeout.Token,
                                    _lifeTime.Token);
                            try
                            {
                                // A failed or timed-out seek is only logged or swallowed, and the
                                // source still returns to Playing below.
                                await conn.ChangePositionAsync(position, cts.Token);
                            }
                            catch (OperationCanceledException)
                            {
                            }
                            catch (Exception exception)
                            {
                                Logger?.LogError(Uri.LogName + " Change position error: " + exception.Message);
                            }
                        }

                        lock (_syncRoot)
                        {
                            // A close or Dispose during the seek is not overwritten.
                            if (State == StateArchiveSource.Positioning)
                            {
                                State = StateArchiveSource.Playing;
                                FramesCounter = 0;
                            }
                        }
                    });
                    break;

                case StateArchiveSource.Closed:
                    //Пытаемся переподключиться заново
                    if (DateTime.Now - _connectionAttemptTime > ConnectionAttemptsMinInterval)
                    {
                        State = StateArchiveSource.Connecting;
                        // The requested time goes straight to the new connection; Connecting,
                        // Positioning and Disposed ignore the request.
                        _ = Task.Run(() => ConnectAsync(position, DefaultTimeout));
                    }

                    break;
            }
        }
    }

    #endregion
    
    #region Connect

    /// <summary>
    /// Подключение/переподключение к каналу
    /// </summary>
    private async Task ConnectAsync(DateTime startPosition, TimeSpan timeout)
    {
        lock (_syncRoot)
        {
            // Only the attempt announced by the Connecting state proceeds; a Dispose before the
            // task runs ends it here.
            if (State != StateArchiveSource.Connecting)
                return;
            _connectionAttemptTime = DateTime.Now;
            // Counted once per attempt and again on a failure below, so a failed attempt adds two.
            Statistics.CountReconnect++;
        }

        //Подгтавливаем переменные к подключению
        string uniqueLocation;
        TelreRexArchiveConnection connection = null;
        {
            using var timeoutTokenSource = new CancellationTokenSource(timeout);
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(timeoutTokenSource.Token, _lifeTime.Token);
            try
            {
                connection =
                    await TelreRexArchiveConnection.ConnectAsync(Uri, startPosition, _preferences, UpdateSourceFps,
                        cts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Statistics.CountReconnect++;
                Logger?.LogError(Uri.LogName + " Connect error: " + exception.Message);
            }
        }

        //Обмен данными для подключения
        lock (_syncRoot)
        {
            // The source was closed or disposed during the await, so the new connection is
            // released instead of being attached.
            if (State != StateArchiveSource.Connecting)
            {
                connection?.Dispose();
                return;
            }

            if (connection == null)
            {
                // Returning to Closed lets QueryFrame retry after ConnectionAttemptsMinInterval.
                State = StateArchiveSource.Closed;
                return;
            }

            Connection = connection;
            Connection.Disconnected += Connection_Disconnected;
            State = StateArchiveSource.Playing;
        }

        //Инициализируем остальное
        StatisticsTime.Restart();

        // This runs after the lock is released, using the local connection, since Connection may
        // already be cleared by a disconnect.
        uniqueLocation = connection.GetUniqueLocation();
        UpdateUniqueLocation(uniqueLocation);
        Logger?.LogInformation($"{Uri.LogName} Connected.");
    }

    /// <summary>
    /// Runs on the connection's context. It closes under the lock and raises StreamEnded outside
    /// it, and the next QueryFrame in Closed reconnects from _currentPosition.
    /// </summary>
    private void Connection_Disconnected(TelreRexArchiveConnection sender)
    {
        Logger?.LogError($"Connection is lost. Please wait... {Uri.LogName}");
        lock (_syncRoot)
            Close_ThreadUnsafe();
        StreamEnded?.Invoke(this);
    }

    #endregion

    private bool TryProcessPacket(TelreRexMediaPacket packet, [NotNullWhen(true)] out TelreRexFrame frame)
    {
        // Statistics are updated for every packet, including those that fail to decode.
        UpdateStatistics();
        var telreRexImage = packet.Frame;
        
        // Выполняем декодирование образа
        DecodingTime.Start();
        var rasterImage = _videoDecoder.Decompress(telreRexImage);
        DecodingTime.Stop();
        if (rasterImage is null)
        {
            frame = null;
            return false;
        }
        
        var audioData = _audioDecoder.Decompress(packet.AudioPackets);
        FramesCounter++;

        if (telreRexImage.IsKeyFrame)
            KeyFrameID = FramesCounter;

        // SourceImage keeps the compressed picture next to the decoded raster, with the codec type
        // mapped into the analytics enumeration.
        frame = new TelreRexFrame(rasterImage)
        {
            ID = FramesCounter,
            Timestamp = telreRexImage.Timestamp,
            Audio = audioData,
            SourceImage = GetCompressedData(packet.Frame),
            KeyFrameIdx = KeyFrameID,
            IsSubstream = telreRexImage.IsSubstream
        };
        return true;
    }

    /// <inheritdoc />
    public bool TrySetPreviousFrame() => false;

    /// <summary>
    /// Конвертация типа сжатия в тип сжатия видео-источника
    /// </summary>
    /// <param name="telreRexImage"></param>
    /// <returns></returns>
    private static CompressedData GetCompressedData(TelreRexImage telreRexImage) =>
        new()
        {
            Data = telreRexImage.Data,
            ImageCodecType = GetCodecType(telreRexImage.ImageCodecType),
            IsInvertedColors = telreRexImage.IsInvertedColors,
            IsKeyFrame = telreRexImage.IsKeyFrame,
            IsSubstream = telreRexImage.IsSubstream,
            KeyFrameIdx = telreRexImage.KeyFrameIdx,
            Timestamp = telreRexImage.Timestamp
        };

    /// <summary>
    /// Конвертация типа сжатия в тип сжатия видео-источника
    /// </summary>
    /// <param name="imageCodecType"></param>
    /// <returns></returns>
    private static ImageCodecType GetCodecType(ProtocolImageCodecType imageCodecType) =>
        imageCodecType switch
        {
            ProtocolImageCodecType.H264 => ImageCodecType.H264,

            // This protocol version has neither JPEG 2000 nor Mxpeg pictures.
            ProtocolImageCodecType.Mjpeg => ImageCodecType.Jpeg,
            _ => ImageCodecType.Unknown,
        };

    #region Dispose & Destructor

    /// <summary>
    /// Fire-and-forget stop request; only a faulted send is logged, and cancellation or success is
    /// ignored.
    /// </summary>
    private void Stop(TelreRexArchiveConnection connection) =>
        connection.SendStop(_lifeTime.Token).ContinueWith(t => Logger?.LogError(Uri.LogName + " Sending stop error: " +
                                                                                t.Exception?.Message),
            TaskContinuationOptions.OnlyOnFaulted);

    #endregion
}

#endregion
