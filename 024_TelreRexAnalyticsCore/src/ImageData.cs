/*
 * Pairs image bytes with a type code and time; Empty uses no bytes, type -1 and DateTime.MinValue.
 */
namespace TelreRex.Analytics.Core;

public record ImageData(byte[] Image, int ImageType, DateTime Time)
{
    public static ImageData Empty { get; } = new(Array.Empty<byte>(), -1, DateTime.MinValue);
}
