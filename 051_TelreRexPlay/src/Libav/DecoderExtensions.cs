using System.IO;
using TelreRex.Codec;
using TelreRex.Codec.Decoder;

namespace TelreRex.Play.Libav;

/// <summary>
/// Decodes a message's payload: native memory in place, any other payload from a copy.
/// </summary>
public static class DecoderExtensions
{
    public static bool Decode(this IVideoDecoder decoder, IFrameData data)
    {
        return data is SafeNativeMemoryHandle handle
            ? decoder.Decode(handle.DangerousGetHandle(), handle.Size)
            : decoder.Decode(new[] { ToArray(data) });
    }

    public static bool Decode(this SmartAudioDecoder decoder, IFrameData data)
    {
        if (data is SafeNativeMemoryHandle handle)
        {
            return decoder.Decode(handle.DangerousGetHandle(), handle.Size);
        }

        var bytes = ToArray(data);
        return decoder.Decode(bytes, 0, bytes.Length);
    }

    private static byte[] ToArray(IFrameData data)
    {
        using var stream = new MemoryStream(data.Size);
        data.WriteTo(stream);
        return stream.ToArray();
    }
}
