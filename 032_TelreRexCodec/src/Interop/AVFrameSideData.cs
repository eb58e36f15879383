/*
 * Sequential native layout of frame side data. Field order and types must match the native struct,
 * since its pointers are read in place.
 */
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Interop;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct AVFrameSideData
{
    public AVFrameSideDataType type;

    public byte* data;
    public int size;

    public AVDictionary* metadata;

    public AVBufferRef* buf;
}
