namespace TelreRex.Codec;

/// <summary>
/// One video packet read from a file: its bytes, its presentation time in milliseconds, and the
/// codec with the parameters a decoder is opened with.
/// </summary>
public class FileMediaPacket
{
    public long Pts { get; init; }

    public byte[] Data { get; init; }

    public CodecType Codec { get; init; }

    public IntPtr DecoderParameters { get; init; }
}
