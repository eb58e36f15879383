namespace TelreRex.Codec.Interop;

/// <summary>
/// FFmpeg's opaque buffer: only pointed to, never read from managed code.
/// </summary>
public struct AVBuffer
{
}
