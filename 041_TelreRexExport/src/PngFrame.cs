/*
 * Holds unmanaged picture and PNG buffers as SafeHandles, so the memory is freed on Dispose or
 * finalization. Each class allocates with AllocHGlobal, reports the size to the GC as memory
 * pressure and removes that pressure again on release.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using TelreRex.Codec;

namespace TelreRex.Export;

/// <summary>
/// A raw RGB24 picture buffer sized for the given dimensions: 1920 × 1080 gives a stride of 5760
/// and 6,220,800 bytes.
/// </summary>
internal class DecodedImageRgb24 : SafeHandleZeroOrMinusOneIsInvalid
{
    public IntPtr Data => base.handle;
    public int Size { get; }
    public int Width { get; }
    public int Height { get; }
    public int Stride { get; }
    public PixelFormat PixelFormat => PixelFormat.Rgb24;

    public DecodedImageRgb24(int width, int height) : base(true)
    {
        Width = width;
        Height = height;
        Stride = width * 3;
        Size = Stride * height;
        SetHandle(Marshal.AllocHGlobal(Size));
        GC.AddMemoryPressure(Size);
    }

    protected override bool ReleaseHandle()
    {
        Marshal.FreeHGlobal(base.handle);
        GC.RemoveMemoryPressure(Size);
        return true;
    }
}

/// <summary>
/// Owns a private copy of PNG-encoded bytes, plus the key-frame and delta indices used to pair
/// pictures.
/// </summary>
internal abstract class PngFrame : SafeHandleZeroOrMinusOneIsInvalid
{
    public IntPtr Data => base.handle;
    public int Size { get; }
    public int KeyFrameIndex { get; internal set; }

    public int DeltaFrameIndex { get; internal set; }

    public unsafe PngFrame(IntPtr data, int size) : base(true)
    {
        Size = size;
        SetHandle(Marshal.AllocHGlobal(Size));
        // The bytes are copied, so after construction the frame no longer depends on the source
        // memory.
        System.Buffer.MemoryCopy(data.ToPointer(), base.handle.ToPointer(), size, size);

        GC.AddMemoryPressure(Size);
    }

    protected override bool ReleaseHandle()
    {
        Marshal.FreeHGlobal(base.handle);
        GC.RemoveMemoryPressure(Size);

        return true;
    }
}

internal class VideoPngFrame : PngFrame
{
    /// <summary>
    /// Video frames carry a timestamp for the file name; analytics frames do not.
    /// </summary>
    public DateTime Timestamp { get; init; }

    public VideoPngFrame(IntPtr data, int size) : base(data, size)
    {
    }
}

internal class AnalyticsPngFrame : PngFrame
{
    public AnalyticsPngFrame(IntPtr data, int size) : base(data, size)
    {
    }
}
