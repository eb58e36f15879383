/*
 * Pixel format codes with None as -1. The values are declared out of numeric order, and the later
 * names alias earlier ones, so one switch cannot list both a name and its alias.
 */
namespace TelreRex.Codec;

public enum PixelFormat
{
    None = -1,
    YUV420P = 0,
    YUVJ420P = 12,
    YUVJ422P = 13,
    YUVJ444P = 14,
    YUYV422 = 1,
    BGRA = 28,
    ARGB = 25,
    RGB24 = 2,
    BGR24 = 3,
    NV12 = 23,
    NV21 = 24,
    GRAY16BE = 29,
    GRAY16LE = 30,
    Gray8 = 8,

    FORMAT_UNKNOWN = None,
    Yuvj420P = YUVJ420P,
    Bgra = BGRA,
    Rgb24 = RGB24,
    Bgr24 = BGR24,
    Nv12 = NV12,
    Nv21 = NV21
}
