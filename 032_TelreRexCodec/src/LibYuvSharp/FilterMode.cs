/*
 * Filter mode values numbered 0 to 3, with None as the default zero.
 */
namespace TelreRex.Codec.LibYuvSharp;

public enum FilterMode
{
    None = 0,
    Linear = 1,
    Bilinear = 2,
    Box = 3
}
