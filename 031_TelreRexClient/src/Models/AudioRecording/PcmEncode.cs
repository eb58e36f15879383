using NAudio.Codecs;

namespace TelreRex.Client.Models.AudioRecording;

/// <summary>
/// 16-bit little-endian PCM samples to G.711 (mu-law or A-law), one byte a sample.
/// </summary>
internal static class PcmEncode
{
    public static byte[] ToMuLaw(byte[] pcm) => Encode(pcm, MuLawEncoder.LinearToMuLawSample);

    public static byte[] ToALaw(byte[] pcm) => Encode(pcm, ALawEncoder.LinearToALawSample);

    private static byte[] Encode(byte[] pcm, Func<short, byte> encodeSample)
    {
        var result = new byte[pcm.Length / 2];
        for (var i = 0; i < result.Length; i++)
        {
            result[i] = encodeSample(BitConverter.ToInt16(pcm, i * 2));
        }

        return result;
    }
}
