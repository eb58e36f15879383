using JetBrains.Annotations;

namespace TelreRex.Play.Audio;

/// <summary>
/// Live audio: every valid packet is played as it arrives, with no play state to follow.
/// </summary>
public sealed class RealtimeAudioPipeline : AudioPipeline<IAudioProvider>
{
    public RealtimeAudioPipeline([NotNull] IAudioProvider audioProvider, [NotNull] IAudioDecoder audioDecoder)
        : base(audioProvider, audioDecoder)
    {
    }
}
