namespace TelreRex.Codec;

/// <summary>
/// Flags an ILoaderNativeLibrary passes on when it loads a library; None loads it the default way.
/// </summary>
[Flags]
public enum LoadLibraryFlags : uint
{
    None = 0
}
