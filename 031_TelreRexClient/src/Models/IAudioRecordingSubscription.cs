using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Receives the recorded audio until disposed.
/// </summary>
public interface IAudioRecordingSubscription : IDisposable
{
    event EventHandler<AudioMessage>? NewAudioChunk;
}
