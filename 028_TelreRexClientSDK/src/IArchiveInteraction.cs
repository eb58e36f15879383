using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

/// <summary>
/// A playback session over a server's archive: it plays the enabled channels from a position, in
/// either direction or frame by frame, and hands out their frames one channel at a time.
/// </summary>
public interface IArchiveInteraction : IDisposable
{
    event EventHandler? Disconnected;

    /// <summary>
    /// The archive has nothing more in the playing direction.
    /// </summary>
    event EventHandler? EndOfRecording;

    Marker Marker { get; }

    IServerId ServerId { get; }

    bool IsStopped { get; }

    bool ReceivePreviews { get; set; }

    bool WithDelta { get; set; }

    int SkipSeconds { get; set; }

    bool IsAlarmPlaying { get; set; }

    bool CanAlarmPlaying { get; }

    Task<IConnectionReport> ConnectAsync(ArchiveConnectionInfo connectionInfo, CancellationToken cancellationToken);

    bool IsRequestingAudio(int channelID);

    Task SetAudioModeAsync(int channelID, bool value, CancellationToken cancellationToken);

    Task SetAnalyticsPlayModeAsync(int channelID, bool value, CancellationToken cancellationToken);

    Task<bool> EnableChannelAsync(int channelID, CancellationToken cancellationToken);

    Task<bool> DisableChannelAsync(int channelID, CancellationToken cancellationToken);

    Task SetEnabledChannelsListAsync(IReadOnlyList<int> enabledChannelsID, CancellationToken cancellationToken);

    void Pause();

    Task ContinueAsync(CancellationToken cancellationToken);

    Task SetPositionAsync(DateTime position, CancellationToken cancellationToken);

    Task PlayFromPositionAsync(DateTime position, CancellationToken cancellationToken);

    Task PlayBackFromPositionAsync(DateTime position, CancellationToken cancellationToken);

    Task PlayOneFrameFromPositionAsync(DateTime position, CancellationToken cancellationToken);

    Task PlayOneFrameBackFromPositionAsync(DateTime position, CancellationToken cancellationToken);

    /// <summary>
    /// The records of one channel (or of the server, for its marker).
    /// </summary>
    IRecordsSource GetRecordsSourceFor(Marker marker, ErrorsContainer errorsContainer);

    IRecordsSource ServerRecordsSource { get; }

    FrameSourceStatistic Statistic { get; }

    /// <summary>
    /// The channel's next frame, left in place; null when none came within the timeout.
    /// </summary>
    Task<ChannelMessage?> TryPeekFrameAsync(int channelID, TimeSpan timeout, CancellationToken cancellationToken);

    ChannelMessage? TryPeekFrame(int channelID);

    /// <summary>
    /// The channel's next frame, taken out of its queue.
    /// </summary>
    Task<ChannelMessage?> TryTakeFrameAsync(int channelID, CancellationToken cancellationToken);

    bool IsFrameValid(ChannelMessage channelMessage);

    Task FlushStorageAsync(CancellationToken cancellationToken);
}
