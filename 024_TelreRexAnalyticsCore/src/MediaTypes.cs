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
}

public enum RasterType
{
    BGR24,
    YUV420,
}
