using System;
using System.IO;

namespace TelreRex.Play;

/// <summary>
/// A payload held in a managed array.
/// </summary>
public sealed class SoHArray : IFrameData
{
    private readonly ArraySegment<byte> _data;

    public SoHArray(ArraySegment<byte> data)
    {
        _data = data;
    }

    public int Size => _data.Count;

    public void WriteTo(Stream stream)
    {
        stream.Write(_data.AsSpan());
    }

    public byte[] ToArray()
    {
        return _data.ToArray();
    }
}
