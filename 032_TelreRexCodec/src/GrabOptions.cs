namespace TelreRex.Codec;

/// <summary>
/// Powers of two, so options combine with bitwise OR; None is no option.
/// </summary>
[Flags]
public enum GrabOptions
{
    None = 0,
    PerformanceHint = 1,
    WideRange = 2,
    InvertedColors = 4,

    Default = None
}
