using TelreRex.Client.Models.AudioRecording;
using TelreRex.Client.SDK;
using TelreRex.Play;
using Xunit;

namespace TelreRex.Client.Models.Tests;

using AudioCodecType = TelreRex.Play.Decoding.AudioCodecType;
using AudioStreamDescription = TelreRex.Client.SDK.AudioStreamDescription;

/// <summary>
/// Talking to a camera: the microphone's PCM (as AudioRecordingService hands it on) becomes the
/// camera's G.711 in chunks of the size the camera asks for (ClientCore's RecordProcess path).
/// </summary>
public class AudioConverterTests
{
    [Fact]
    public void Microphone_pcm_reaches_the_camera_as_mu_law_in_its_chunk_size()
    {
        var converter = new AudioConverter(new AudioStreamDescription { AudioCodec = AudioCodecType.G711U, DataAlignment = 160 });
        AudioMessage Pcm(int samples) => new() { AudioCodecType = AudioCodecType.Pcm, Data = new byte[samples * 2].FromBytes() };

        var first = converter.Convert(Pcm(200)).ToList();
        // 200 samples make one chunk of 160; the other 40 wait for the next message.
        Assert.Equal(160, Assert.Single(first).Length);
        Assert.All(first[0], b => Assert.Equal(0xFF, b)); // silence in mu-law
        Assert.Single(converter.Convert(Pcm(120)));
    }
}
