namespace TelreRex.Analytics.Core;

/// <summary>
/// Stored as a byte; Unknown is 0 and is the default value.
/// </summary>
public enum ImageCodecType : byte
{
    Unknown,
    Jpeg,
    Mpeg4,
    H264,
    H265,

    Hevc = H265,
}

public enum RasterType
{
    BGR24,
    YUV420,
    /// <summary>
    /// Luma plane, then interleaved chroma: U first in NV12, V first in NV21.
    /// </summary>
    NV12,
    NV21,
    /// <summary>
    /// A picture kept in the video card; no RasterImage holds one.
    /// </summary>
    Gpu,

    // The names the video sources (014) use: their gray pictures are YUV420 buffers whose luma
    // plane is the gray image.
    Bgr24 = BGR24,
    Gray8 = YUV420,
    YUV420P = YUV420,
    Nv12 = NV12,
    Nv21 = NV21,
}
