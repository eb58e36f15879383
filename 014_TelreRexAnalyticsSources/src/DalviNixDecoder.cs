using TelreRex.Analytics.Core;
using TelreRex.Codec;
using TelreRex.Codec.Decoder;

namespace TelreRex.Analytics.Sources;

/// <summary>
/// Decodes a frame's sound blocks from the video server into one mono clip for the loud-sound
/// processor: 16-bit samples scaled to -1..1. Blocks of codecs the codec lacks are skipped.
/// </summary>
public class DalviNixDecoder : IDisposable
{
    private readonly SmartAudioDecoder _decoder = new();

    public AudioData Decompress(IReadOnlyList<TelreRexAudio> audioPackets)
    {
        var samples = new List<float>();
        var sampleRate = 0;
        foreach (var packet in audioPackets)
        {
            var codec = packet.AudioCodecType switch
            {
                AudioCodecType.PCM => CodecType.PCM,
                AudioCodecType.G711ULaw => CodecType.Mulaw,
                AudioCodecType.G711ALaw => CodecType.Alaw,
                AudioCodecType.G726_16kbps => CodecType.G726_2,
                AudioCodecType.G726_24kbps => CodecType.G726_3,
                AudioCodecType.G726_32kbps => CodecType.G726_4,
                AudioCodecType.G726_40kbps => CodecType.G726_5,
                AudioCodecType.AAC => CodecType.AAC,
                _ => CodecType.None
            };
            if (codec == CodecType.None || packet.SampleRate <= 0 || packet.Data.Count == 0)
                continue;
            if (_decoder.IsChangedParameters(codec, packet.SampleRate))
                _decoder.SetCodec(new AudioCodecParameters { CodecType = codec, SampleRate = packet.SampleRate, Channels = 1 });
            if (!_decoder.Decode(packet.Data))
                continue;
            var data = _decoder.GetDecodedData();
            for (var i = 0; i + 1 < data.Length; i += 2)
                samples.Add(BitConverter.ToInt16(data, i) / 32768f);
            sampleRate = packet.SampleRate;
        }

        return samples.Count == 0 ? AudioData.Empty : new AudioData(samples.ToArray(), sampleRate);
    }

    public void Dispose() => _decoder.Dispose();
}
