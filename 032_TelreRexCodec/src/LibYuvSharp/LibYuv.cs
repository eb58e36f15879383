using System.Runtime.InteropServices;

namespace TelreRex.Codec.LibYuvSharp;

/// <summary>
/// Calls into libyuv (libyuv.so, Debian's libyuv-dev). Its "ARGB" is B, G, R, A in memory order,
/// that is BGRA. Each call returns 0 on success; a missing library throws DllNotFoundException.
/// </summary>
public static class LibYuv
{
    private const string Library = "yuv";

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    public static extern int I420Scale(nint srcY, int srcStrideY, nint srcU, int srcStrideU, nint srcV, int srcStrideV,
        int srcWidth, int srcHeight, nint dstY, int dstStrideY, nint dstU, int dstStrideU, nint dstV, int dstStrideV,
        int dstWidth, int dstHeight, FilterMode filtering);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    public static extern int I422Scale(nint srcY, int srcStrideY, nint srcU, int srcStrideU, nint srcV, int srcStrideV,
        int srcWidth, int srcHeight, nint dstY, int dstStrideY, nint dstU, int dstStrideU, nint dstV, int dstStrideV,
        int dstWidth, int dstHeight, FilterMode filtering);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    public static extern int I444Scale(nint srcY, int srcStrideY, nint srcU, int srcStrideU, nint srcV, int srcStrideV,
        int srcWidth, int srcHeight, nint dstY, int dstStrideY, nint dstU, int dstStrideU, nint dstV, int dstStrideV,
        int dstWidth, int dstHeight, FilterMode filtering);

    /// <summary>
    /// Limited-range (BT.601) 4:2:0 to BGRA.
    /// </summary>
    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    public static extern int I420ToARGB(nint srcY, int srcStrideY, nint srcU, int srcStrideU, nint srcV, int srcStrideV,
        nint dstArgb, int dstStrideArgb, int width, int height);

    /// <summary>
    /// Full-range (JPEG) 4:2:0 to BGRA; J422ToARGB and J444ToARGB do the same for 4:2:2 and 4:4:4.
    /// </summary>
    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    public static extern int J420ToARGB(nint srcY, int srcStrideY, nint srcU, int srcStrideU, nint srcV, int srcStrideV,
        nint dstArgb, int dstStrideArgb, int width, int height);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    public static extern int J422ToARGB(nint srcY, int srcStrideY, nint srcU, int srcStrideU, nint srcV, int srcStrideV,
        nint dstArgb, int dstStrideArgb, int width, int height);

    [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
    public static extern int J444ToARGB(nint srcY, int srcStrideY, nint srcU, int srcStrideU, nint srcV, int srcStrideV,
        nint dstArgb, int dstStrideArgb, int width, int height);
}
