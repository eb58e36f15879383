using NAudio.Utils;

namespace TelreRex.Play.Audio;

/// <summary>
/// NAudio's circular buffer, read and written by array, offset and count.
/// </summary>
public class MyCircularBuffer : CircularBuffer
{
    public MyCircularBuffer(int size) : base(size)
    {
    }

    public int Write(byte[] data, int offset, int count)
    {
        return Write(data.AsSpan(offset, count));
    }

    public int Read(byte[] data, int offset, int count)
    {
        return Read(data.AsSpan(offset, count));
    }
}
