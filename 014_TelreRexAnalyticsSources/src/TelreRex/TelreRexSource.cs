using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Messaging;
using TelreRex.Realtime;
using IHardwareCapabilityService = TelreRex.Analytics.Core.IHardwareCapabilityService;

namespace TelreRex.Analytics.Sources.TelreRex;

// 022's TelreRex.ImageCodecType would be found first, in the enclosing namespace TelreRex.
using ImageCodecType = global::TelreRex.Analytics.Core.ImageCodecType;

/// <summary>
/// The live video of one channel of a video server (telrerex://user:password@host:port/channel,
/// port 7000 by default), decoded for the analytics, and the analytics events that the server
/// raises on that channel. Connecting is the caller's: a failed connect leaves the source closed,
/// and a lost connection raises Disconnected.
/// </summary>
public sealed class TelreRexSource : VideoSourceBase
{
    private const int MaxQueuedFrames = 100;

    private readonly VideoSourceUri _uri;
    private readonly TelreRexDecoder _decoder;
    private readonly ConcurrentQueue<TelreRexImage> _frames = new();
    private readonly object _syncRoot = new();
    private VideoSourcePreferences _preferences = VideoSourcePreferences.Default;
    private DirectConnectedServer? _server;
    private RealtimeVideoSubscription? _video;
    private RealtimeVideoAnalyticsSubscription? _analytics;
    private int _framesCounter, _keyFrameId;

    public event EventHandler<VideoAnalyticsPacket>? VideoAnalytics;

    public event EventHandler? Disconnected;

    public TelreRexSource(SourceSection source, IHardwareCapabilityService hardwareCapabilityService)
        : this(new VideoSourceUri(new Uri(source.Uri), 7000), hardwareCapabilityService)
    {
    }

    private TelreRexSource(VideoSourceUri uri, IHardwareCapabilityService hardwareCapabilityService) : base(uri.Marker)
    {
        _uri = uri;
        // The Rockchip decoder where the processor can take no other.
        _decoder = new TelreRexDecoder(hardwareCapabilityService.IsDecoderSupported(ProcessorSource.CPU)
            ? ProcessorSource.CPU
            : ProcessorSource.Rockchip);
    }

    public override void Configure(VideoSourcePreferences preferences) => _preferences = preferences;

    /// <summary>
    /// Logs in, subscribes to the channel's video and analytics events; on failure the source stays
    /// closed and the error is logged.
    /// </summary>
    public async Task ConnectAsync(CancellationToken cancellationToken)
    {
        var server = new DirectConnectedServer(_uri.Host, _uri.Port);
        server.SetCredentials(_uri.Username, _uri.Password);
        var video = default(RealtimeVideoSubscription);
        var analytics = default(RealtimeVideoAnalyticsSubscription);
        try
        {
            await server.ConnectAsync(cancellationToken);
            var channel = server.Channels[_uri.ChannelID];
            video = new RealtimeVideoSubscription(channel)
            {
                Mode = _preferences.OnlyKeyFrames ? VideoStreamMode.KeyFramesOnly : VideoStreamMode.AllFrames,
                UseSubstream = _uri.UseSubstream
            };
            video.NewMedia += OnNewMedia;
            await video.ConnectAsync(cancellationToken);
            analytics = new RealtimeVideoAnalyticsSubscription(channel, DetectorSubscriptionMode.WithoutImage);
            analytics.VideoAnalytics += OnVideoAnalytics;
            await analytics.ConnectAsync(cancellationToken);
        }
        catch (Exception exception)
        {
            Logger?.LogError(_uri.LogName + " Connect error: " + exception.Message);
            Close(server, video, analytics);
            return;
        }

        lock (_syncRoot)
            (_server, _video, _analytics) = (server, video, analytics);
        video.Disconnected += OnDisconnected;
        UpdateUniqueLocation(UniqueMarkerFactory.CreateFor.TelreRexChannel(server.Settings.Inn, _uri.ChannelID));
        StatisticsTime.Restart();
        IsOpen = true;
        Logger?.LogInformation($"{_uri.LogName} Connected.");
    }

    /// <summary>
    /// The camera of the channel, where the server knows its address: its pictures on request,
    /// with the camera's login that the server keeps.
    /// </summary>
    public bool TryGetCameraConnectionInfo(out ICameraImageProvider cameraImageProvider)
    {
        var channel = _video?.ParentChannel;
        cameraImageProvider = string.IsNullOrWhiteSpace(channel?.IPAddress)
            ? null!
            : new CameraImageProvider(new Uri("http://" + channel.IPAddress), channel.UserName, channel.Password);
        return cameraImageProvider != null;
    }

    public override VideoFrame QueryFrame()
    {
        if (!_frames.TryDequeue(out var image))
            return null!;

        UpdateStatistics();
        DecodingTime.Start();
        var raster = _decoder.Decompress(image);
        DecodingTime.Stop();
        if (raster is null)
            return null!;

        _framesCounter++;
        if (image.IsKeyFrame)
            _keyFrameId = _framesCounter;
        return new TelreRexFrame(raster)
        {
            ID = _framesCounter,
            Timestamp = image.Timestamp,
            KeyFrameIdx = _keyFrameId,
            IsSubstream = image.IsSubstream,
            SourceImage = new CompressedData
            {
                Data = image.Data,
                ImageCodecType = image.ImageCodecType switch
                {
                    global::TelreRex.ImageCodecType.H264 => ImageCodecType.H264,
                    global::TelreRex.ImageCodecType.Mjpeg => ImageCodecType.Jpeg,
                    _ => ImageCodecType.Unknown,
                },
                IsInvertedColors = image.IsInvertedColors,
                IsKeyFrame = image.IsKeyFrame,
                IsSubstream = image.IsSubstream,
                KeyFrameIdx = image.KeyFrameIdx,
                Timestamp = image.Timestamp
            }
        };
    }

    /// <summary>
    /// A source that falls behind loses its oldest frames.
    /// </summary>
    private void OnNewMedia(object? sender, MediaPacket packet)
    {
        if (packet is not TelreRexImage image)
            return;
        _frames.Enqueue(image);
        UpdateSourceFps();
        while (_frames.Count > MaxQueuedFrames)
            _frames.TryDequeue(out _);
    }

    private void OnVideoAnalytics(object? sender, VideoAnalyticsPacket packet) => VideoAnalytics?.Invoke(this, packet);

    private void OnDisconnected(object? sender, DisconnectedEventArgs e)
    {
        Logger?.LogError($"Connection is lost. {_uri.LogName}");
        CloseConnection();
        Disconnected?.Invoke(this, EventArgs.Empty);
    }

    private void CloseConnection()
    {
        DirectConnectedServer? server;
        RealtimeVideoSubscription? video;
        RealtimeVideoAnalyticsSubscription? analytics;
        lock (_syncRoot)
        {
            (server, video, analytics) = (_server, _video, _analytics);
            (_server, _video, _analytics) = (null, null, null);
        }

        IsOpen = false;
        if (video != null)
            video.Disconnected -= OnDisconnected;
        Close(server, video, analytics);
        _frames.Clear();
        Statistics.Zero();
    }

    private void Close(DirectConnectedServer? server, RealtimeVideoSubscription? video, RealtimeVideoAnalyticsSubscription? analytics)
    {
        if (video != null)
        {
            video.NewMedia -= OnNewMedia;
            video.Close();
        }

        if (analytics != null)
        {
            analytics.VideoAnalytics -= OnVideoAnalytics;
            // Its close tells the server, which a closed connection can't.
            if (analytics.IsConnected)
                analytics.Close();
        }

        server?.Close();
    }

    public override void Dispose()
    {
        CloseConnection();
        _decoder.Dispose();
    }
}
