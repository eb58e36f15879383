/*
 * Scene size choice stored as a byte: Small is 0, Medium 1, Original 2.
 */
namespace TelreRex.Analytics.Core.Configuration;

public enum SceneSizeOptions : byte
{
    Small = 0,
    Medium, 
    Original
}
