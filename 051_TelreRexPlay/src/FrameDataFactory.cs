using System;
using System.Runtime.InteropServices;

namespace TelreRex.Play;

/// <summary>
/// Makes the payload of a channel message: a copy of the bytes in native memory, which decoders and
/// the export read in place.
/// </summary>
public static class FrameDataFactory
{
    public static IFrameData Empty { get; } = new SoHArray(ArraySegment<byte>.Empty);

    public static IFrameData FromBytes(ArraySegment<byte> data)
    {
        var handle = new SafeNativeMemoryHandle(data.Count);
        if (data.Count > 0)
        {
            Marshal.Copy(data.Array!, data.Offset, handle.DangerousGetHandle(), data.Count);
        }

        return handle;
    }

    public static IFrameData FromBytes(byte[] data, int offset, int count)
    {
        return FromBytes(new ArraySegment<byte>(data, offset, count));
    }

    public static IFrameData FromBytes(this byte[] data)
    {
        return FromBytes(new ArraySegment<byte>(data));
    }

    public static bool IsNullOrEmpty(this IFrameData data)
    {
        return data == null || data.Size == 0;
    }

    /// <summary>
    /// A copy of the data's bytes.
    /// </summary>
    public static byte[] GetSourceBytes(this IFrameData data)
    {
        using var stream = new System.IO.MemoryStream(data.Size);
        data.WriteTo(stream);
        return stream.ToArray();
    }
}
