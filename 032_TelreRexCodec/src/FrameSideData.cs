/*
 * Managed side data record pairing a type tag with its bytes.
 */
using TelreRex.Codec.Interop;

namespace TelreRex.Codec;

public struct FrameSideData
{
    public AVFrameSideDataType Type;
    public byte[] Data;
}
