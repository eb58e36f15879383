using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using NAudio;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

/// <summary>
/// Queues the provider's packets, decodes each into the buffered stream of its subchannel (0 is the
/// primary) and plays the streams mixed on one output device, opened at the streams' sample rate.
/// </summary>
public abstract class AudioPipeline<TProvider> : AudioPipelineBase where TProvider : IAudioProvider
{
    private static readonly TimeSpan StreamBufferDuration = TimeSpan.FromSeconds(2);

    private readonly CancellationTokenSource _lifetime = new();
    private readonly SemaphoreSlim _packetsArrived = new(0);
    private readonly object _outputLock = new();
    private IWavePlayer _player;
    private MixingSampleProvider _mixer;

    protected AudioPipeline([NotNull] TProvider audioProvider, [NotNull] IAudioDecoder audioDecoder)
    {
        AudioProvider = audioProvider ?? throw new ArgumentNullException(nameof(audioProvider));
        if (audioDecoder == null)
        {
            throw new ArgumentNullException(nameof(audioDecoder));
        }

        Streams = new AudioStreamsDispatcher(sampleRate =>
            new MyAudioStream(new WaveFormat(sampleRate, 16, 1), StreamBufferDuration, audioDecoder));
        Streams.ActiveStreamsChanged += Streams_ActiveStreamsChanged;
    }

    protected TProvider AudioProvider { get; }

    private AudioStreamsDispatcher Streams { get; }

    protected ConcurrentQueue<IAudioMessage> AudioFrames { get; } = new();

    /// <summary>
    /// Set by a subclass that has stopped the output; it decides what arriving packets do then.
    /// </summary>
    protected bool Freeze { get; set; }

    public override async Task ExecuteSoundHandleAsync(AudioDecodedDelegate audioDecoded)
    {
        var cancellationToken = _lifetime.Token;
        AudioProvider.NewAudioPacket += AudioProvider_NewAudioPacket;
        try
        {
            // Decoding waits while a stream's buffer is full, so it runs off the caller's thread.
            await Task.Run(() => DecodeAsync(audioDecoded, cancellationToken), cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
        }
        finally
        {
            AudioProvider.NewAudioPacket -= AudioProvider_NewAudioPacket;
        }
    }

    protected virtual void AudioPacketArrived(IAudioMessage audioMessage)
    {
        AudioFrames.Enqueue(audioMessage);
    }

    protected void Play()
    {
        lock (_outputLock)
        {
            _player?.Play();
        }
    }

    /// <summary>
    /// Pauses the output; what is buffered stays.
    /// </summary>
    protected void Stop()
    {
        lock (_outputLock)
        {
            _player?.Pause();
        }
    }

    protected void ClearBuffer()
    {
        AudioFrames.Clear();
        Streams.ClearBuffers();
    }

    public override void Dispose()
    {
        _lifetime.Cancel();
        // Emptying the buffers frees a decode that waits for room.
        Streams.Dispose();
        lock (_outputLock)
        {
            _player?.Dispose();
            _player = null;
        }
    }

    private void AudioProvider_NewAudioPacket(object sender, IAudioMessage audioMessage)
    {
        AudioPacketArrived(audioMessage);
        _packetsArrived.Release();
    }

    private async Task DecodeAsync(AudioDecodedDelegate audioDecoded, CancellationToken cancellationToken)
    {
        while (true)
        {
            await _packetsArrived.WaitAsync(cancellationToken).ConfigureAwait(false);
            while (AudioFrames.TryDequeue(out var message))
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (SkipAudio || !AudioProvider.IsFrameValid(message))
                {
                    continue;
                }

                var stream = message.SubChannelID == 0
                    ? Streams.AcquirePrimaryStream(message.SampleRate)
                    : Streams.AcquireSecondaryStream(message.SubChannelID, message.SampleRate);
                var samples = stream == null ? null : Push(stream, message);
                if (samples != null)
                {
                    audioDecoded?.Invoke(message, samples);
                }
            }
        }
    }

    private static byte[] Push(IAudioStream stream, IAudioMessage message)
    {
        try
        {
            return stream.Push(message);
        }
        catch (Exception exception)
        {
            throw new AudioDecoderException(AudioDecoderException.AudioError.DecoderError, exception);
        }
    }

    /// <summary>
    /// The active streams share one sample rate: the output is opened anew when it changes, and
    /// mixes whichever streams are active.
    /// </summary>
    private void Streams_ActiveStreamsChanged(object sender, EventArgs e)
    {
        lock (_outputLock)
        {
            var streams = Streams.ActiveStreams;
            if (_lifetime.IsCancellationRequested || streams.Count == 0)
            {
                return;
            }

            var sampleRate = streams[0].WaveFormat.SampleRate;
            if (_mixer?.WaveFormat.SampleRate != sampleRate)
            {
                _player?.Dispose();
                _player = null;
                _mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, 1)) { ReadFully = true };
                _player = OpenOutput(_mixer);
            }

            _mixer.RemoveAllMixerInputs();
            foreach (var stream in streams)
            {
                _mixer.AddMixerInput(stream.ToSampleProvider());
            }

            if (!Freeze)
            {
                _player.Play();
            }
        }
    }

    private static IWavePlayer OpenOutput(ISampleProvider mixer)
    {
        var player = new WaveOutEvent();
        try
        {
            player.Init(new SampleToWaveProvider16(mixer));
            return player;
        }
        catch (Exception exception) when (exception is MmException or DllNotFoundException or EntryPointNotFoundException)
        {
            player.Dispose();
            throw new AudioDecoderException(AudioDecoderException.AudioError.NoDevice, exception);
        }
    }
}
