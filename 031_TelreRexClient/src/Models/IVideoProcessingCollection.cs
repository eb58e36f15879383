using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The processings of the channels that a grid shows, one per channel (or per cell with unique
/// decoders); a processing recreated after a reconnect is announced by ProcessingRecreated.
/// </summary>
public interface IVideoProcessingCollection<T> : IDisposableAsync where T : IVideoProcessing
{
    event EventHandler<T> ProcessingRecreated;

    IReadOnlyList<T> GetChannels();

    /// <summary>
    /// The processings become those of the channels: new ones are made (and handed to the callback
    /// when connected), those of channels not listed are disposed.
    /// </summary>
    void SetEnabledChannels(IReadOnlyList<IServerChannel> channels, Action<T> onVideoProcessingConnected);

    T AddChannel(IServerChannel channel);

    Task RemoveChannelAsync(IServerChannel channel);

    void ReconnectChannels(IReadOnlyList<IServerChannel> channelsToReconnect);
}
