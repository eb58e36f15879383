using System.Runtime.InteropServices;

namespace TelreRex.Codec.Interop;

/// <summary>
/// Mirrors FFmpeg 5.1's AVPacket; field order and types must stay as they are. Data points into
/// memory the native side owns.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct AVPacket
{
    public IntPtr buf;
    public long pts;
    public long dts;
    public IntPtr data;
    public int size;
    public int stream_index;
    public int flags;
    public IntPtr side_data;
    public int side_data_elems;
    public long duration;
    public long pos;
    public IntPtr opaque;
    public IntPtr opaque_ref;
    public AVRational time_base;
}
