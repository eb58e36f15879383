using TelreRex.Codec;
using TelreRex.Play.Decoding;

namespace TelreRex.Play.Libav;

/// <summary>
/// Between the player's codec names and the codec library's; a codec the library has no decoder
/// for maps to None.
/// </summary>
public static class CodecTypeHelper
{
    public static CodecType ToCodecType(this ImageCodecType codecType)
    {
        return codecType switch
        {
            ImageCodecType.Jpeg => CodecType.MJPEG,
            ImageCodecType.Mpeg4 => CodecType.MPEG4,
            ImageCodecType.H264 => CodecType.H264,
            ImageCodecType.H265 => CodecType.H265,
            ImageCodecType.TelreRexDepthPicture => CodecType.DepthH1265,
            ImageCodecType.VP8 => CodecType.VP8,
            ImageCodecType.VP9 => CodecType.VP9,
            _ => CodecType.None,
        };
    }

    public static ImageCodecType GetCodecType(CodecType codecType)
    {
        return codecType switch
        {
            CodecType.MJPEG => ImageCodecType.Jpeg,
            CodecType.MPEG4 => ImageCodecType.Mpeg4,
            CodecType.H264 => ImageCodecType.H264,
            CodecType.H265 => ImageCodecType.H265,
            CodecType.DepthH1265 => ImageCodecType.TelreRexDepthPicture,
            CodecType.VP8 => ImageCodecType.VP8,
            CodecType.VP9 => ImageCodecType.VP9,
            _ => ImageCodecType.TelreRexPicture,
        };
    }

    public static CodecType GetCodecType(this AudioCodecType codecType)
    {
        return codecType switch
        {
            AudioCodecType.G711U => CodecType.Mulaw,
            AudioCodecType.G711A => CodecType.Alaw,
            AudioCodecType.G726_16k => CodecType.G726_2,
            AudioCodecType.G726_24k => CodecType.G726_3,
            AudioCodecType.G726_32k => CodecType.G726_4,
            AudioCodecType.G726_40k => CodecType.G726_5,
            AudioCodecType.PCM => CodecType.PCM,
            AudioCodecType.AAC => CodecType.AAC,
            _ => CodecType.None,
        };
    }
}
