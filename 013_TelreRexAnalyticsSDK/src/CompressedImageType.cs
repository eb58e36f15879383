/*
 * Image compression formats; Png is the only member and has the value 0.
 */
namespace TelreRex.Analytics.SDK;

public enum CompressedImageType
{
    Png
}
