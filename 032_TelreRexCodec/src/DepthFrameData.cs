using System.Buffers.Binary;

namespace TelreRex.Codec;

/// <summary>
/// A depth frame as it travels in SEI user data: the 16-byte InternalUuid, then the codec id,
/// width and height as little-endian 32-bit numbers, then the zlib-compressed 16-bit depth samples.
/// </summary>
public class DepthFrameData
{
    public static readonly byte[] InternalUuid =
    {
        0x9A, 0x21, 0xF3, 0xB5, 0x4C, 0x7E, 0x4D, 0x1A, 0xB2, 0x6F, 0x0E, 0x53, 0xD8, 0x91, 0x37, 0xC4
    };

    private const int HeaderSize = 28;

    public int CodecID { get; }

    public int Width { get; }

    public int Height { get; }

    public byte[] Data { get; }

    public DepthFrameData(int codecId, int width, int height, byte[] data)
    {
        CodecID = codecId;
        Width = width;
        Height = height;
        Data = data;
    }

    /// <summary>
    /// Null when the buffer is shorter than the header, does not start with InternalUuid or gives
    /// no positive size.
    /// </summary>
    public static DepthFrameData Parse(ReadOnlySpan<byte> buffer)
    {
        if (buffer.Length < HeaderSize || !buffer.StartsWith(InternalUuid))
            return null;

        var codecId = BinaryPrimitives.ReadInt32LittleEndian(buffer.Slice(16));
        var width = BinaryPrimitives.ReadInt32LittleEndian(buffer.Slice(20));
        var height = BinaryPrimitives.ReadInt32LittleEndian(buffer.Slice(24));
        if (width <= 0 || height <= 0)
            return null;

        return new DepthFrameData(codecId, width, height, buffer.Slice(HeaderSize).ToArray());
    }
}
