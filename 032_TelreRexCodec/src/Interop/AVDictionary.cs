namespace TelreRex.Codec.Interop;

/// <summary>
/// FFmpeg's opaque dictionary: only pointed to, never read from managed code.
/// </summary>
public struct AVDictionary
{
}
