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
    /// <summary>
    /// Set by the PNG export (041) when it grabs a frame; no conversion here reads it.
    /// </summary>
    MassageDecoder = 8,

    Default = None,
    /// <summary>
    /// The name the analytics sources (014) give InvertedColors.
    /// </summary>
    Flip180Degrees = InvertedColors
}
