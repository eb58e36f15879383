/*
 * Pairs encoded image bytes with their format tag; the array is stored as given, not copied.
 */
namespace TelreRex.Analytics.Core.Services
{
    public class CompressedImage
    {
        public CompressedImageType Type { get; }

        public byte[] Data { get; }

        public CompressedImage(CompressedImageType type, byte[] data)
        {
            Type = type;
            Data = data;
        }
    }
}
