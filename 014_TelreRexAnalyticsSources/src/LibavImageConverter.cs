/*
 * Converts a raster to another pixel type and size. TryConvert chooses the path: an unchanged type
 * gives false and no image, while a width that is a multiple of 16, a size change or an inversion
 * request goes through the libav FormatConverter. Anything else wraps the source memory in an
 * OpenCV matrix and uses a conversion matched to the source type. Convert turns a false result
 * into null.
 */
using System;
using System.Threading;
using TelreRex.Analytics.Core;
using TelreRex.Codec;
using JetBrains.Annotations;
using OpenCvSharp;
using RasterImage = TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

[UsedImplicitly]
public class LibavImageConverter : IImageConverter
{
    /// <summary>
    /// Each thread gets its own converter, made on its first use, so parallel calls on one instance
    /// never share one.
    /// </summary>
    private readonly ThreadLocal<IFormatConverter> _converter;

    public LibavImageConverter()
    {
        _converter = new ThreadLocal<IFormatConverter>(() => new FormatConverter());
    }
    
    // The form in which 024's pipes call a converter.
    RasterImage.RasterImage IImageConverter.Convert(RasterImage.RasterImage srcImage, int width, int height, RasterImage.RasterType rasterType) =>
        Convert(srcImage, width, height, rasterType);

    public RasterImage.RasterImage Convert(RasterImage.RasterImage srcImage, int width, int height, RasterImage.RasterType rasterType, bool isInvertedColors = false)
    {
        return TryConvert(srcImage, width, height, out var destImage, rasterType, isInvertedColors) ? destImage : null;
    }

    public bool TryConvert(RasterImage.RasterImage srcImage, int width, int height, out RasterImage.RasterImage destImage, RasterImage.RasterType destType, bool isInvertedColors = false)
    {
        // Convert therefore returns null rather than a copy when the types already match.
        if (srcImage.RasterType == destType) 
        {
            destImage = null;
            return false;
        }
        
        // OpenCV's path keeps the size and colours, so a resize or inversion takes libav's.
        if (srcImage.Width % 16 == 0 || width != srcImage.Width || height != srcImage.Height || isInvertedColors) 
            return TryConvertAlignedTo16Byte(srcImage, width, height, out destImage, destType, isInvertedColors);
            
        return TryConvertUnAligned(srcImage, out destImage, destType);
    }
    
    private static bool TryConvertUnAligned(RasterImage.RasterImage srcImage, out RasterImage.RasterImage destImage, RasterImage.RasterType destType)
    {
        if (srcImage.RasterType == RasterImage.RasterType.Gray8) // In:Gray8
        {
            // Read as Height * 1.5 rows of single bytes, the 4:2:0 layout: 1000 x 600 gives 900
            // rows of 1000 bytes.
            using var mat = Mat.FromPixelData(srcImage.Height + srcImage.Height / 2, srcImage.Width, MatType.CV_8UC1, srcImage.DataPtr);
            destImage = mat.CreateRasterImageFromYUV420(destType);
            return true;
        }
        
        if (srcImage.RasterType == RasterImage.RasterType.Bgr24) // In:BGR
        {
            using var mat = Mat.FromPixelData(srcImage.Height, srcImage.Width, MatType.CV_8UC3, srcImage.DataPtr);
            destImage = mat.CreateRasterImageFromBGR24(destType);
            return true;
        }

        // NV12 and NV21 share that layout, luma rows then interleaved chroma, differing only in
        // chroma order.
        if (srcImage.RasterType == RasterImage.RasterType.Nv12)
        {
            using var mat = Mat.FromPixelData(srcImage.Height + srcImage.Height / 2, srcImage.Width, MatType.CV_8UC1, srcImage.DataPtr);
            destImage = mat.CreateRasterImageFromNV12(destType);
            return true;
        }
        
        if (srcImage.RasterType == RasterImage.RasterType.Nv21)
        {
            using var mat = Mat.FromPixelData(srcImage.Height + srcImage.Height / 2, srcImage.Width, MatType.CV_8UC1, srcImage.DataPtr);
            destImage = mat.CreateRasterImageFromNV21(destType);
            return true;
        }
        
        // Other source types throw instead of returning false.
        throw new NotSupportedException();
    }

    private bool TryConvertAlignedTo16Byte(RasterImage.RasterImage rasterImage, int width, int height, out RasterImage.RasterImage destImage,
        RasterImage.RasterType rasterType, bool isInvertedColors)
    {
        // An inversion request reaches libav as a 180-degree flip.
        var grabOption = GrabOptions.None;
        if (isInvertedColors) grabOption |= GrabOptions.Flip180Degrees;
        
        // The destination is allocated at the requested size and type before conversion, so
        // destImage is set even when ConvertFormats returns false.
        destImage = RasterImage.RasterImage.Create(width, height, rasterType);
        var srcImage = rasterImage.ToDecodedFrame();
        var dstImage = destImage.ToDecodedFrame();
        var converter = _converter.Value;
        return converter.ConvertFormats(srcImage, dstImage, grabOption);
    }
}
