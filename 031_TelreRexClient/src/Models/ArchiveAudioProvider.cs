/*
 * Connects one channel of an archive subscription to the audio playback interface. The
 * subscription reports whether the channel is requesting audio, checks frames, and is told to
 * change the audio mode. Packets pushed in through OnNewAudioPacket are raised again as
 * NewAudioPacket, and CreatePipeline builds an archive pipeline around this provider. Switching
 * audio reads position and direction from Synchronizer, so Synchronizer must be set first.
 */
using TelreRex.Play.Audio;
using TelreRex.Play.Video;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public sealed class ArchiveAudioProvider : IAudioProvider
{
    private readonly IArchiveInteraction _subscription;
    private readonly int _channelId;

    /// <summary>
    /// ArchivePlayer's constructor sets this to the player itself, and SwitchAudioMode reads
    /// Position and IsForwardDirection from it.
    /// </summary>
    public IPlayStateProvider? Synchronizer { get; set; }
    public event EventHandler<IAudioMessage>? NewAudioPacket;

    public DateTime LastVideoFrameTimestamp { get; set; }

    /// <summary>
    /// Reading asks the subscription about this channel. Writing restarts playback at the current
    /// position and then sets the audio mode, with no cancellation.
    /// </summary>
    public bool IsRequestingAudio
    {
        get => _subscription.IsRequestingAudio(_channelId);
        set => SwitchAudioMode(value, CancellationToken.None);
    }

    public ArchiveAudioProvider(IArchiveInteraction subscription, int channelID)
    {
        _subscription = subscription ?? throw new ArgumentNullException(nameof(subscription));
        _channelId = channelID;
    }

    /// <summary>
    /// The cast throws InvalidCastException for any IAudioMessage that is not a ChannelMessage.
    /// </summary>
    public bool IsFrameValid(IAudioMessage audioFrame) =>
        _subscription.IsFrameValid((ChannelMessage)audioFrame);

    public AudioPipelineBase CreatePipeline()
    {
        return new ArchiveAudioPipeline(this, new SmartAudioDecoderAdapter());
    }

    /// <summary>
    /// Playback restarts from Synchronizer.Position in the current direction, forward or backward.
    /// The audio mode request for this channel is issued after that.
    /// </summary>
    private void SwitchAudioMode(bool turnOnValue, CancellationToken cancellationToken)
    {
        // in any case, turning audio mode on or off requires changing the position
        if (Synchronizer!.IsForwardDirection)
            _subscription.PlayFromPositionAsync(Synchronizer.Position, cancellationToken);
        else
            _subscription.PlayBackFromPositionAsync(Synchronizer.Position, cancellationToken);

        _subscription.SetAudioModeAsync(_channelId, turnOnValue, cancellationToken);
    }

    /// <summary>
    /// The sender is this provider. If no handler is attached, the packet is simply not delivered
    /// anywhere.
    /// </summary>
    public void OnNewAudioPacket(IAudioMessage e) =>
        NewAudioPacket?.Invoke(this, e);
}
