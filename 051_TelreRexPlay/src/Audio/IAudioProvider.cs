/*
 * Source of audio packets that exposes the play state, frame checks and timestamps, and creates a
 * non-null pipeline.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

public interface IAudioProvider
{
    event EventHandler<IAudioMessage> NewAudioPacket;

    bool IsRequestingAudio { get; set; }
    DateTime LastVideoFrameTimestamp { get; set; }

    bool IsFrameValid(IAudioMessage audioFrame);

    IPlayStateProvider Synchronizer { get; set; }
    [NotNull] AudioPipelineBase CreatePipeline();
}
