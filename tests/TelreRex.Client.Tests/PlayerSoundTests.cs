using TelreRex.Client.Models.Audio;
using TelreRex.Play.Audio;
using TelreRex.Play.Video;
using Xunit;

namespace TelreRex.Client.Tests;

/// <summary>
/// The players' sound: SoundManager plays the audio of the provider that a player sets as its
/// Decoder, one at a time.
/// </summary>
public class PlayerSoundTests
{
    [Fact]
    public async Task After_a_providers_audio_fails_the_next_provider_set_is_played()
    {
        var manager = new SoundManager();
        var failing = new Provider();
        var next = new Provider();
        var reported = new TaskCompletionSource();
        manager.Error += (_, _) => reported.TrySetResult();

        manager.Decoder = failing;
        await failing.Created.Task.WaitAsync(TimeSpan.FromSeconds(10));
        failing.Pipeline.Fail();
        await reported.Task.WaitAsync(TimeSpan.FromSeconds(10));
        manager.Decoder = next;

        await next.Created.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.False(failing.IsRequestingAudio);
        Assert.True(next.IsRequestingAudio);
    }

    [Fact]
    public async Task A_provider_replaced_while_the_one_before_it_closes_is_not_played()
    {
        var manager = new SoundManager();
        var first = new Provider();
        var replaced = new Provider();
        var changes = 0;
        var changed = new TaskCompletionSource();
        manager.DecoderChanged += (_, _) => { if (Interlocked.Increment(ref changes) == 3) changed.TrySetResult(); };

        manager.Decoder = first;
        await first.Created.Task.WaitAsync(TimeSpan.FromSeconds(10));
        first.Pipeline.Held = true;
        manager.Decoder = replaced;
        manager.Decoder = null;
        first.Pipeline.End();
        await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.False(replaced.IsRequestingAudio);
    }

    private sealed class Provider : IAudioProvider
    {
        public event EventHandler<IAudioMessage>? NewAudioPacket { add { } remove { } }

        public Pipeline Pipeline { get; } = new();

        public TaskCompletionSource Created { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public bool IsRequestingAudio { get; set; }

        public DateTime LastVideoFrameTimestamp { get; set; }

        public IPlayStateProvider Synchronizer { get; set; } = null!;

        public bool IsFrameValid(IAudioMessage audioFrame) => true;

        public AudioPipelineBase CreatePipeline()
        {
            Created.TrySetResult();
            return Pipeline;
        }
    }

    /// <summary>
    /// Plays until it is disposed (or, when held, until End), or until Fail ends it with a decoder
    /// error.
    /// </summary>
    private sealed class Pipeline : AudioPipelineBase
    {
        private readonly TaskCompletionSource _end = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void Fail() => _end.TrySetException(new AudioDecoderException(AudioDecoderException.AudioError.DecodeError, null!));

        public override Task ExecuteSoundHandleAsync(AudioDecodedDelegate audioDecoded) => _end.Task;

        public bool Held { get; set; }

        public void End() => _end.TrySetResult();

        public override void Dispose()
        {
            if (!Held)
                End();
        }
    }
}
