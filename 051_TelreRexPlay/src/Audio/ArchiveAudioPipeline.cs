/*
 * Gates archive audio on the playback state by listening to the play-state provider taken from the
 * audio provider. Audio is enabled only while playing forward at Speed 1 with SkipSeconds equal to
 * -1. Pausing freezes and stops without dropping queued frames. Any other state also clears the
 * buffer, as does a position jump of more than 5 seconds. SetupFreeze and packet queuing share one
 * lock.
 */
using System;
using System.ComponentModel;
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

public sealed class ArchiveAudioPipeline : AudioPipeline<IAudioProvider>
{
    private readonly object _lock = new object();
    /// <summary>
    /// Position seen at the previous Position change. It starts at the default DateTime, so the
    /// first Position change always clears the buffer.
    /// </summary>
    private DateTime _lastPosition;

    public ArchiveAudioPipeline(IAudioProvider audioProvider, IAudioDecoder audioDecoder) : base(
        audioProvider, audioDecoder)
    {
        Synchronizer = audioProvider.Synchronizer;
        Synchronizer.PropertyChanged += Synchronizer_PropertyChanged;
    }

    private IPlayStateProvider Synchronizer { get; }

    private void Synchronizer_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(IPlayStateProvider.IsForwardDirection) or nameof(IPlayStateProvider.IsPlaying) or nameof(IPlayStateProvider.Speed) or nameof(IPlayStateProvider.SkipSeconds))
        {
            SetupFreeze();
            return;
        }

        if (e.PropertyName == nameof(IPlayStateProvider.Position))
        {
            // Duration() makes the check symmetric: a jump 6 seconds back or forward clears the
            // buffer, a 4 second jump does not.
            if ((Synchronizer.Position - _lastPosition).Duration() > TimeSpan.FromSeconds(5))
            {
                ClearBuffer();
            }

            _lastPosition = Synchronizer.Position;
        }
    }

    private void SetupFreeze()
    {
        lock (_lock)
        {
            if (!Synchronizer.IsPlaying)
            {
                Freeze = true;
                Stop();
                return;
            }

            // For example, Speed 2, reverse play or SkipSeconds 3 freezes, stops and clears queued
            // audio.
            if (!Synchronizer.IsForwardDirection || Synchronizer.Speed != 1 || Synchronizer.SkipSeconds != -1)
            {
                Freeze = true;
                Stop();
                ClearBuffer();
                return;
            }

            Freeze = false;
            Play();
        }
    }

    protected override void AudioPacketArrived(IAudioMessage audioMessage)
    {
        // While paused, packets are still queued even though frozen. Only frozen-while-playing
        // drops them.
        if (Freeze && Synchronizer.IsPlaying) return;

        lock (_lock)
        {
            AudioFrames.Enqueue(audioMessage);
        }
    }

    public override void Dispose()
    {
        // Unsubscribing first means the provider no longer reaches this pipeline during or after
        // base disposal.
        Synchronizer.PropertyChanged -= Synchronizer_PropertyChanged;
        base.Dispose();
    }
}
