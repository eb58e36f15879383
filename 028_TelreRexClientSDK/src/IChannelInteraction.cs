using System.Threading.Channels;
using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

/// <summary>
/// A live subscription to one channel: connect it, then read its frames from Messages.
/// </summary>
public interface IChannelInteraction : IDisposable
{
    bool UseSubstream { get; set; }

    bool UseOnlyKeyFrames { get; set; }

    bool IsRequestingAudio { get; set; }

    /// <summary>
    /// True while the server sends a frame every FramePeriod seconds rather than a stream.
    /// </summary>
    bool IsOnTimerDemand { get; }

    int FramePeriod { get; }

    void SetTimerDemand(int sec);

    ITimeSynchronizer<IVideoMessage> TimeSynchronizer { get; }

    ChannelReader<ChannelMessage> Messages { get; }

    Task<IConnectionReport> ConnectAsync(ChannelConnectionInfo connectionInfo, CancellationToken cancellationToken);

    /// <summary>
    /// False for a message that no longer belongs to the subscription's current stream.
    /// </summary>
    bool IsMessageValid(ChannelMessage message);
}
