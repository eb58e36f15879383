using NAudio.Wave;
using TelreRex.Play.Audio;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;
using Xunit;

namespace TelreRex.Play.Tests;

public class AudioTests
{
    /// <summary>
    /// 16-bit PCM samples that need no decoding.
    /// </summary>
    private sealed class PcmDecoder : IAudioDecoder
    {
        public bool Decode(IAudioMessage message, out byte[] samples)
        {
            samples = message.DataBytes;
            return samples.Length > 0;
        }
    }

    private sealed class AudioMessage(int sampleRate, TimeSpan duration) : IAudioMessage
    {
        public DateTime Timestamp => default;
        public IFrameData Data => FrameDataFactory.FromBytes(DataBytes);
        public int SubChannelID => 0;
        public AudioCodecType AudioCodecType => AudioCodecType.PCM;
        public int SampleRate => sampleRate;
        public byte[] DataBytes { get; } = Enumerable.Repeat((byte)7, (int)(sampleRate * 2 * duration.TotalSeconds)).ToArray();
        public int Offset => 0;
        public void SetDataFromBytes(byte[] bytes, int offset = 0) => throw new NotSupportedException();
    }

    private static AudioStreamsDispatcher Dispatcher() => new(sampleRate =>
        new MyAudioStream(new WaveFormat(sampleRate, 16, 1), TimeSpan.FromSeconds(2), new PcmDecoder()));

    [Fact]
    public void SwitchingStreamsKeepsTheBufferedSamplesOfStreamsAtTheSameRate()
    {
        using var dispatcher = Dispatcher();
        var changes = 0;
        dispatcher.ActiveStreamsChanged += (_, _) => changes++;

        var primary = dispatcher.AcquirePrimaryStream(8000);
        Assert.NotNull(primary.Push(new AudioMessage(8000, TimeSpan.FromSeconds(0.5))));
        var secondary = dispatcher.AcquireSecondaryStream(1, 8000);
        secondary.Push(new AudioMessage(8000, TimeSpan.FromSeconds(0.25)));

        Assert.Same(primary, dispatcher.AcquirePrimaryStream(8000));
        Assert.Same(secondary, dispatcher.AcquireSecondaryStream(1, 8000));
        Assert.Equal([primary, secondary], dispatcher.ActiveStreams);
        Assert.Equal(TimeSpan.FromSeconds(0.5), primary.BufferedDuration);
        Assert.Equal(TimeSpan.FromSeconds(0.25), secondary.BufferedDuration);

        // A subchannel at another rate than the primary is not played, and drops its stream.
        Assert.Null(dispatcher.AcquireSecondaryStream(1, 16000));
        Assert.Equal([primary], dispatcher.ActiveStreams);
        Assert.Equal(TimeSpan.Zero, secondary.BufferedDuration);

        // A primary at a new rate starts empty, and the old one is emptied.
        var newPrimary = dispatcher.AcquirePrimaryStream(16000);
        Assert.NotSame(primary, newPrimary);
        Assert.Equal(TimeSpan.Zero, primary.BufferedDuration);
        Assert.Equal([newPrimary], dispatcher.ActiveStreams);
        Assert.Equal(4, changes);
    }

    [Fact]
    public void AnUnderrunPlaysSilenceUntilTheBufferRefills()
    {
        using var dispatcher = Dispatcher();
        var stream = dispatcher.AcquirePrimaryStream(8000);
        stream.Push(new AudioMessage(8000, TimeSpan.FromSeconds(0.1))); // 1600 bytes of 7
        var output = new byte[2000];

        Assert.Equal(2000, stream.Read(output.AsSpan()));
        Assert.All(output[..1600], b => Assert.Equal(7, b));
        Assert.All(output[1600..], b => Assert.Equal(0, b));

        // Buffering again needs the 2000 bytes the device asked for; 1600 are not enough.
        stream.Push(new AudioMessage(8000, TimeSpan.FromSeconds(0.1)));
        Assert.Equal(2000, stream.Read(output.AsSpan()));
        Assert.All(output, b => Assert.Equal(0, b));
        Assert.Equal(TimeSpan.FromSeconds(0.1), stream.BufferedDuration);

        stream.Push(new AudioMessage(8000, TimeSpan.FromSeconds(0.1)));
        Assert.Equal(2000, stream.Read(output.AsSpan()));
        Assert.All(output, b => Assert.Equal(7, b));
    }
}
