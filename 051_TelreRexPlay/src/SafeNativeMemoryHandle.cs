using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using TelreRex.Play.Tracing;

namespace TelreRex.Play;

/// <summary>
/// A payload held in native memory, freed when the handle is released; the decoders read it in
/// place.
/// </summary>
public sealed class SafeNativeMemoryHandle : SafeHandleZeroOrMinusOneIsInvalid, IFrameData
{
    public SafeNativeMemoryHandle(int size) : base(ownsHandle: true)
    {
        Size = size;
        SetHandle(Marshal.AllocHGlobal(Math.Max(size, 1)));
        Interlocked.Increment(ref TraceLifeObjectsCounter.FrameDataCount);
    }

    public int Size { get; }

    public unsafe void WriteTo(Stream stream)
    {
        stream.Write(new ReadOnlySpan<byte>((void*)handle, Size));
    }

    protected override bool ReleaseHandle()
    {
        Marshal.FreeHGlobal(handle);
        Interlocked.Decrement(ref TraceLifeObjectsCounter.FrameDataCount);
        return true;
    }
}
