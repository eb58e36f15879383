/*
 * Turns a CompressedImage into OverlayDecodedData through one Decode call.
 */
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core
{
    public interface IOverlayDecoder
    {
        OverlayDecodedData Decode(CompressedImage compressedImage);
    }
}
