using TelreRex.Codec.Audio;
using TelreRex.Codec.Decoder;
using Xunit;

namespace TelreRex.Codec.Tests;

public class AudioTests
{
    [Fact]
    public void SmartAudioDecoderDecodesG711AndPcm()
    {
        var folder = Media.NewFolder();
        var alaw = Media.Make("-f lavfi -i sine=frequency=440:sample_rate=8000 -t 0.1 -f alaw", Path.Combine(folder, "a.alaw"));
        var expected = Media.Make($"-f alaw -ar 8000 -ac 1 -i \"{Path.Combine(folder, "a.alaw")}\" -f s16le",
            Path.Combine(folder, "a.raw"));
        using var decoder = new SmartAudioDecoder();
        var parameters = new AudioCodecParameters { CodecType = CodecType.Alaw, SampleRate = 8000, Channels = 1 };

        Assert.True(decoder.IsChangedParameters(CodecType.Alaw, 8000));
        decoder.SetCodec(parameters);
        Assert.False(decoder.IsChangedParameters(CodecType.Alaw, 8000));
        Assert.True(decoder.Decode(new ArraySegment<byte>(alaw)));
        Assert.Equal(expected, decoder.GetDecodedData());

        decoder.SetCodec(parameters with { CodecType = CodecType.PCM });
        Assert.True(decoder.Decode(new byte[] { 1, 2, 3, 4, 5 }, 0, 5));
        Assert.Equal(new byte[] { 2, 1, 4, 3, 5 }, decoder.GetDecodedData());

        Assert.Throws<CodecException>(() => decoder.SetCodec(parameters with { CodecType = CodecType.G711Modified }));
    }

    [Fact]
    public void SoundCalculatorGivesRmsOfEachWindow()
    {
        var calculator = new SoundCalculator(TimeSpan.FromSeconds(0.4), 8000);
        var sine = Enumerable.Range(0, 8000).Select(i => 0.5f * MathF.Sin(2 * MathF.PI * 100 * i / 8000)).ToArray();

        var values = calculator.AddFrame(sine);

        // A value once the first 3200 samples fill the window, then one every 800 samples.
        Assert.Equal(7, values.Count);
        Assert.All(values, v => Assert.InRange(v, 0.35f, 0.357f));
    }
}
