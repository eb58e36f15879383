/*
 * Holds the settable description of an audio stream: codec, bits per sample, channel count, sample
 * rate and data alignment.
 */
using TelreRex.Play.Decoding;

namespace TelreRex.Client.SDK;

public class AudioStreamDescription
{
    public Play.Decoding.AudioCodecType AudioCodec { get; set; }

    public int BitsPerSample { get; set; }

    public int Channels { get; set; }

    public int SampleRate { get; set; }

    public int DataAlignment { get; set; }
}
