namespace TelreRex.Play.Decoding;

/// <summary>
/// Values are explicit and contiguous from 0 to 14.
/// </summary>
public enum ImageCodecType : byte
{
    TelreRexPicture = 0,
    Jpeg = 1,
    Hikvision = 2,
    Mpeg4 = 3,
    H264 = 4,
    H265 = 5,
    Heatmap = 6,
    TelreRexDepthPicture = 7,
    Huffyuv = 8,
    FfvHuff = 9,
    Ffv1 = 10,
    VP8 = 11,
    VP9 = 12,
    // The analytics server's frames that carry only the change against the frame before.
    JpegDiff = 13,
    UncompressedImageDiff = 14,
    // The export adapter's (031) names: the server's own picture is a JPEG, MPEG-4 its second motion format.
    Jpeg1 = TelreRexPicture,
    Jpeg2 = 15,
    Mjpeg1 = 16,
    Mjpeg2 = Mpeg4,
    // ConfigGUI's (012) names.
    Hevc = H265,
    Depth = TelreRexDepthPicture,
    Unknown = 17,
    AV1 = 18,
}
