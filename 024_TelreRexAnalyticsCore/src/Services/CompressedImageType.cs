/*
 * Formats a compressed image can take; Png is the only member.
 */
namespace TelreRex.Analytics.Core.Services;

public enum CompressedImageType
{
    Png,
}
