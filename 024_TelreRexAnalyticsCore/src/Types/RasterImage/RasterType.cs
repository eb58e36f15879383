/*
 * Pixel layouts a raster image can have; a few members are given explicit numeric codes.
 */
namespace TelreRex.Analytics.Core.Types.RasterImage;

public enum RasterType : int
{
    BGR24,

    YUV420,
    NV12,
    NV21,

    RGB24,
    // ConfigGUI's (012) name.
    Rgb24 = RGB24,

    /// <summary>
    /// Numbering continues after the alias, so YUYV422 is 5, right after RGB24's 4.
    /// </summary>
    YUYV422,
    /// <summary>
    /// ARGB is fixed at 25 and RGBA follows as 26; BGRA restarts at 28, giving YUV422P 29, UYVY422
    /// 30 and GRAY8 31.
    /// </summary>
    ARGB = 25,
    RGBA,

    BGRA = 28,
    YUV422P,
    UYVY422,

    GRAY8
}
