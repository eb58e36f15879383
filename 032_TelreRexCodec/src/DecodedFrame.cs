namespace TelreRex.Codec;

/// <summary>
/// A picture in memory the caller owns: up to three planes with their strides. Conversions write
/// into it in its PixelFormat and at its size.
/// </summary>
public class DecodedFrame
{
    public int Width { get; set; }

    public int Height { get; set; }

    public PixelFormat PixelFormat { get; set; }

    public IntPtr Data0 { get; set; }

    public IntPtr Data1 { get; set; }

    public IntPtr Data2 { get; set; }

    public int Stride0 { get; set; }

    public int Stride1 { get; set; }

    public int Stride2 { get; set; }
}
