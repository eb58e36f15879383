using System.Runtime.InteropServices;

namespace TelreRex.Codec;

/// <summary>
/// A BGRA picture in unmanaged memory that a decoder's GrabSource writes into (ConfigGUI's file
/// player); Dispose frees it.
/// </summary>
public class DecodedImage : IDisposable
{
    public int Width { get; }

    public int Height { get; }

    public int Stride { get; }

    public int Size => Stride * Height;

    public IntPtr Data { get; private set; }

    public DecodedImage(int width, int height)
    {
        Width = width;
        Height = height;
        Stride = width * 4;
        Data = Marshal.AllocHGlobal(Size);
    }

    public void Dispose()
    {
        if (Data == IntPtr.Zero)
            return;
        Marshal.FreeHGlobal(Data);
        Data = IntPtr.Zero;
    }
}
