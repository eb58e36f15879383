/*
 * Contract for converting srcFrame into dstFrame under the given GrabOptions, reporting success.
 */
namespace TelreRex.Codec;

public interface IFormatConverter
{
    bool ConvertFormats(DecodedFrame srcFrame, DecodedFrame dstFrame, GrabOptions options);
}
