/*
 * Re-encodes recorded audio into the codec named by the stream description it is given and cuts
 * the result into chunks of that description's data alignment. Each Convert looks up an encoder
 * for the codec pair and feeds its output into one ChunkBuffer kept for the converter's lifetime.
 * It returns only the chunks completed during that call, and leftover bytes wait for the next
 * call.
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.SDK;
using TelreRex.Play.Audio;
using TelreRex.Play;
using TelreRex.Play.Decoding;



namespace TelreRex.Client.Models.AudioRecording;

// The client's stream description and the player's codec names, not the server protocol's ones of namespace TelreRex.
using AudioCodecType = TelreRex.Play.Decoding.AudioCodecType;
using AudioStreamDescription = TelreRex.Client.SDK.AudioStreamDescription;

public class AudioConverter : IAudioConverter
{
    private delegate byte[] BinaryConversion(byte[] input);

    /// <summary>
    /// Only two pairs exist, from little-endian PCM to μ-law or A-law. Any other pair has no entry,
    /// including the same codec on both sides.
    /// </summary>
    private static readonly IReadOnlyDictionary<(AudioCodecType, AudioCodecType), BinaryConversion> Encoders = new Dictionary<(AudioCodecType, AudioCodecType), BinaryConversion>
    {
        [(AudioCodecType.PCM_LE, AudioCodecType.G711U)] = PcmEncode.ToMuLaw,
        [(AudioCodecType.PCM_LE, AudioCodecType.G711A)] = PcmEncode.ToALaw
    };

    private AudioStreamDescription AudioStreamDescription { get; }
    private ChunkBuffer            ChunkBuffer            { get; }

    public AudioConverter(AudioStreamDescription description)
    {
        AudioStreamDescription = description ?? throw new ArgumentNullException(nameof(description));
        // The buffer's partial chunk carries over between Convert calls, so one converter must
        // serve one continuous stream.
        ChunkBuffer = new ChunkBuffer(AudioStreamDescription.DataAlignment);
    }

    /// <inheritdoc />
    public IEnumerable<byte[]> Convert(AudioMessage msg)
    {
        byte[] sourceBytes = msg.Data.GetSourceBytes();
        var    (src, dst)  = (msg.AudioCodecType, AudioStreamDescription.AudioCodec);
        byte[] encoded     = GetEncodedAudio(src, dst, sourceBytes);

        List<byte[]> results = [];
        ChunkBuffer.Write(encoded, results.Add);

        return results;
    }

    /// <summary>
    /// A missing pair gives an empty array. ChunkBuffer writes nothing for it, so Convert returns
    /// an empty list instead of throwing.
    /// </summary>
    private static byte[] GetEncodedAudio(AudioCodecType srcCodec, AudioCodecType dstCodec, byte[] sourceBytes) =>
        !Encoders.TryGetValue((srcCodec, dstCodec), out var enc) ? [] : enc(sourceBytes);
}
