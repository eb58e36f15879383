using System.Collections.Concurrent;
using TelreRex.Analytics.Core;
using TelreRex.Archive;

namespace TelreRex.Analytics.Sources.TelreRex;

/// <summary>
/// Plays one channel of a video server's archive, with its sound, from a position forward, and
/// queues each frame with the sound blocks before it. When the queue grows long the server is
/// paused until it drains.
/// </summary>
public sealed class TelreRexArchiveConnection : IDisposable
{
    private const int PauseAt = 100, ContinueAt = 10;

    private readonly TelreRexServer _server;
    private readonly TelreRexArchiveSubscription _subscription;
    private readonly PlaybackSettings _playbackSettings;
    private readonly int _channelID;
    private readonly Action _onFrame;
    private readonly ConcurrentQueue<TelreRexMediaPacket> _packets = new();
    private readonly object _audioLock = new();
    private List<TelreRexAudio> _audio = new();
    private bool _paused;
    private int _disposed;

    public event Action<TelreRexArchiveConnection> Disconnected;

    /// <summary>
    /// True once the archive has ended or a stop was sent, until the position changes.
    /// </summary>
    public bool IsStopped { get; private set; }

    private TelreRexArchiveConnection(TelreRexServer server, TelreRexArchiveSubscription subscription, int channelID, Action onFrame)
    {
        _server = server;
        _subscription = subscription;
        _channelID = channelID;
        _onFrame = onFrame;
        _playbackSettings = subscription.CreatePlaybackSettings();
        _playbackSettings.Speed = PlaybackSettings.StreamSpeed.AllChannelsAllFrames;
        _playbackSettings.Channels[channelID].IsPlayRecord = true;
        _playbackSettings.Channels[channelID].IsPlayAudio = true;
        subscription.NewMedia += OnNewMedia;
        subscription.EndOfRecording += OnEndOfRecording;
        subscription.Disconnected += OnDisconnected;
    }

    /// <param name="onFrame">Called on each frame as it arrives, for the source's frame rate.</param>
    public static async Task<TelreRexArchiveConnection> ConnectAsync(VideoArchiveSourceUri uri, DateTime startPosition,
        VideoSourcePreferences preferences, Action onFrame, CancellationToken cancellationToken)
    {
        var server = new DirectConnectedServer(uri.Host, uri.Port);
        server.SetCredentials(uri.Username, uri.Password);
        try
        {
            await server.ConnectAsync(cancellationToken);
            var subscription = server.Archive.Subscribe(false);
            await subscription.ConnectAsync(cancellationToken);
            var connection = new TelreRexArchiveConnection(server, subscription, uri.ChannelID, onFrame);
            await connection.ChangePositionAsync(startPosition, cancellationToken);
            return connection;
        }
        catch
        {
            server.Close();
            throw;
        }
    }

    public string GetUniqueLocation() => UniqueMarkerFactory.CreateFor.TelreRexChannel(_server.Settings.Inn, _channelID);

    public bool TryDequeue(out TelreRexMediaPacket packet)
    {
        var dequeued = _packets.TryDequeue(out packet);
        if (_paused && _packets.Count <= ContinueAt)
        {
            _paused = false;
            _subscription.Continue();
        }
        return dequeued;
    }

    public Task ChangePositionAsync(DateTime position, CancellationToken cancellationToken)
    {
        _packets.Clear();
        IsStopped = false;
        _playbackSettings.Position = position;
        _playbackSettings.ForceRewind = true;
        _playbackSettings.Direction = ArchivePlayDirection.Forward;
        return _subscription.ApplyPlaybackSettingsAsync(_playbackSettings, cancellationToken);
    }

    public Task SendStop(CancellationToken cancellationToken)
    {
        IsStopped = true;
        _playbackSettings.Direction = ArchivePlayDirection.Stop;
        return _subscription.ApplyPlaybackSettingsAsync(_playbackSettings, cancellationToken);
    }

    private void OnNewMedia(object sender, MediaPacket packet)
    {
        if (packet.ChannelID != _channelID)
            return;
        if (packet is TelreRexAudio audio)
        {
            lock (_audioLock)
                _audio.Add(audio);
            return;
        }
        if (packet is not TelreRexImage image)
            return;

        List<TelreRexAudio> audioBefore;
        lock (_audioLock)
            (audioBefore, _audio) = (_audio, new List<TelreRexAudio>());
        _packets.Enqueue(new TelreRexMediaPacket(image, audioBefore));
        _onFrame?.Invoke();
        if (!_paused && _packets.Count >= PauseAt)
        {
            _paused = true;
            _subscription.Pause();
        }
    }

    private void OnEndOfRecording(object sender, EventArgs e) => IsStopped = true;

    private void OnDisconnected(object sender, DisconnectedEventArgs e)
    {
        if (Volatile.Read(ref _disposed) == 0)
            Disconnected?.Invoke(this);
    }

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
            return;
        _subscription.NewMedia -= OnNewMedia;
        _subscription.EndOfRecording -= OnEndOfRecording;
        _subscription.Disconnected -= OnDisconnected;
        _subscription.Close();
        _server.Close();
        _packets.Clear();
    }
}
