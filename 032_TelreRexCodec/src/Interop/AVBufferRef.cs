/*
 * Sequential layout of a native buffer reference: buffer pointer, data pointer, size.
 */
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Interop;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct AVBufferRef
{
    public AVBuffer* buffer;
    public byte* data;
    public int size;
}
