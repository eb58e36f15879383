/*
 * Converts frames between OpenCV Mat buffers in BGR24, I420, NV12 or NV21 layout and the analytics
 * RasterImage, and maps raster types to codec pixel formats and back. Each CreateRasterImageFrom
 * method reads the frame size from the Mat and allocates a RasterImage of the requested type. It
 * then copies the Mat bytes as they are, converts them through OpenCV CvtColor, or repacks the
 * chroma by hand with pointers. The YUV Mats are single-channel with 3/2 of the frame height in
 * rows. The Gray8 target is filled as a Y plane followed by separate U and V planes. Temporary
 * Mats are disposed before each method returns.
 */
using System;
using TelreRex.Codec;
using OpenCvSharp;
using ColorConversionCodes = OpenCvSharp.ColorConversionCodes;
using RasterImage = TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

internal static class FrameHelper
{
    /// <summary>
    /// Accepts only the four listed raster types; any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal static PixelFormat GetPixelFormat(RasterImage.RasterType rasterType)
        => rasterType switch
        {
            RasterImage.RasterType.Bgr24 => PixelFormat.Bgr24,
            RasterImage.RasterType.Gray8 => PixelFormat.Gray8,
            RasterImage.RasterType.Nv12 => PixelFormat.Nv12,
            RasterImage.RasterType.Nv21 => PixelFormat.Nv21,
            _ => throw new ArgumentOutOfRangeException(nameof(rasterType), rasterType, $"Unknown raster type: {rasterType}.")
        };
    
    /// <summary>
    /// Inverse mapping, written as an extension on PixelFormat. YUV420P and Yuvj420P both collapse
    /// to Gray8, so mapping them back with the overload above yields PixelFormat.Gray8 rather than
    /// the original format.
    /// </summary>
    internal static RasterImage.RasterType GetPixelFormat(this PixelFormat pixelFormat)
        => pixelFormat switch
        {
            PixelFormat.Bgr24 => RasterImage.RasterType.Bgr24,
            PixelFormat.Gray8 => RasterImage.RasterType.Gray8,
            PixelFormat.Yuvj420P => RasterImage.RasterType.Gray8,
            PixelFormat.YUV420P => RasterImage.RasterType.Gray8,
            PixelFormat.Nv12 => RasterImage.RasterType.Nv12,
            PixelFormat.Nv21 => RasterImage.RasterType.Nv21,
            _ => throw new ArgumentOutOfRangeException(nameof(pixelFormat), pixelFormat, $"Unknown raster type: {pixelFormat}.")
        };
    
    /// <summary>
    /// Assigns the image's size, three strides and three plane fields to a DecodedFrame without
    /// touching pixels; throws if the raster type has no pixel format.
    /// </summary>
    public static DecodedFrame ToDecodedFrame(this RasterImage.RasterImage image)
    {
        return new DecodedFrame
        {
            PixelFormat = GetPixelFormat(image.RasterType),
            Width = image.Width,
            Height = image.Height,
            Stride0 = image.Stride0,
            Stride1 = image.Stride1,
            Stride2 = image.Stride2,
            Data0 = image.Plane0,
            Data1 = image.Plane1,
            Data2 = image.Plane2
        };
    }
    
    /// <summary>
    /// Only Bgr24, Gray8 and Nv21 targets are handled; an Nv12 target falls to the default case and
    /// throws.
    /// </summary>
    public static RasterImage.RasterImage CreateRasterImageFromBGR24(this Mat srcMat, RasterImage.RasterType rasterType)
    {
        var width = srcMat.Width;
        var height = srcMat.Height;
        var image = RasterImage.RasterImage.Create(width, height, rasterType);
        switch (rasterType)
        {
            case RasterImage.RasterType.Bgr24:
                CopyData(srcMat, image);
                break;
            case RasterImage.RasterType.Gray8:
                // The Gray8 target receives the whole I420 conversion result, Y plane followed by
                // U and V, not just the luminance.
                using (var grayMat = srcMat.CvtColor(ColorConversionCodes.BGR2YUV_I420))
                {
                    CopyData(grayMat, image);
                }
                break;
            case RasterImage.RasterType.Nv21:
                // OpenCV is used only to reach I420; I420ToNv21 then interleaves the chroma with V
                // first.
                using (var i420Mat = srcMat.CvtColor(ColorConversionCodes.BGR2YUV_I420))
                using (var grayMat = I420ToNv21(i420Mat))
                {
                    CopyData(grayMat, image);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(rasterType), rasterType, null);
        }
        return image;
    }
    
    public static RasterImage.RasterImage CreateRasterImageFromYUV420(this Mat yuvMat, RasterImage.RasterType rasterType)
    {
        var width = yuvMat.Width;
        // The I420 Mat stores Y rows followed by chroma rows, 3/2 of the frame height in total, so
        // 1080 Mat rows give a 720-row image.
        var height = yuvMat.Height * 2 / 3;
        var image = RasterImage.RasterImage.Create(width, height, rasterType);
        switch (rasterType)
        {
            case RasterImage.RasterType.Gray8:
                // The Gray8 layout matches I420, so the buffer is copied unchanged.
                CopyData(yuvMat, image);
                break;
            case RasterImage.RasterType.Bgr24:
                using (var bgrMat = yuvMat.CvtColor(ColorConversionCodes.YUV2BGR_IYUV))
                {
                    CopyData(bgrMat, image);
                }
                break;
            case RasterImage.RasterType.Nv21:
                using (var nv21Mat = I420ToNv21(yuvMat))
                {
                    CopyData(nv21Mat, image);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(rasterType), rasterType, null);
        }
        return image;
    }

    
    /// <summary>
    /// Handles Nv12, Bgr24 and Gray8 targets; an Nv21 target throws.
    /// </summary>
    public static unsafe RasterImage.RasterImage CreateRasterImageFromNV12(this Mat nv12Mat, RasterImage.RasterType rasterType)
    {
        var width = nv12Mat.Width;
        var height = nv12Mat.Height * 2 / 3;
        var image = RasterImage.RasterImage.Create(width, height, rasterType);
        switch (rasterType)
        {
            case RasterImage.RasterType.Nv12:
                CopyData(nv12Mat, image);
                break;
            case RasterImage.RasterType.Bgr24:
                using (var bgrMat = nv12Mat.CvtColor(ColorConversionCodes.YUV2BGR_NV12))
                {
                    CopyData(bgrMat, image);
                }
                break;
            case RasterImage.RasterType.Gray8:
                // The pointer arithmetic treats both buffers as tightly packed, with no row
                // padding.
                var nv12Data = (byte*)nv12Mat.Data.ToPointer();
                var destData = (byte*)image.DataPtr.ToPointer();
                var frameSize = width * height;
                // Each 4:2:0 chroma plane holds a quarter of the luma samples; for 640x480,
                // frameSize is 307200 and uvSize is 76800.
                var uvSize = frameSize / 4;
                
                // Copy Y channel
                Buffer.MemoryCopy(nv12Data, destData, frameSize, frameSize);
                
                byte* uPlane = destData + frameSize;
                byte* vPlane = uPlane + uvSize;
                
                // De-interleaves the UV pairs that follow Y. For i = 0, source bytes 307200 and
                // 307201 go to the U plane at 307200 and the V plane at 384000, which gives I420
                // order.
                for (var i = 0; i < uvSize; i++) {
                    uPlane[i] = nv12Data[frameSize + 2 * i];        // U
                    vPlane[i] = nv12Data[frameSize + 2 * i + 1];    // V
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(rasterType), rasterType, null);
        }
        return image;
    }
    
    public static unsafe RasterImage.RasterImage CreateRasterImageFromNV21(this Mat nv21Mat, RasterImage.RasterType rasterType)
    {
        var width = nv21Mat.Width;
        var height = nv21Mat.Height * 2 / 3;
        var image = RasterImage.RasterImage.Create(width, height, rasterType);
        switch (rasterType)
        {
            case RasterImage.RasterType.Nv21:
                CopyData(nv21Mat, image);
                break;
            case RasterImage.RasterType.Bgr24:
                using (var bgrMat = nv21Mat.CvtColor(ColorConversionCodes.YUV2BGR_NV21))
                {
                    CopyData(bgrMat, image);
                }
                break;
            case RasterImage.RasterType.Gray8:
                var nv21Data = (byte*)nv21Mat.Data.ToPointer();
                var destData = (byte*)image.DataPtr.ToPointer();
                var frameSize = width * height;
                var uvSize = frameSize / 4;
                
                // Copy Y channel
                Buffer.MemoryCopy(nv21Data, destData, frameSize, frameSize);
                
                byte* uPlane = destData + frameSize;
                byte* vPlane = uPlane + uvSize;
                
                for (var i = 0; i < uvSize; i++) {
                    // NV21 stores V before U in each pair, so the byte roles are swapped compared
                    // with the NV12 loop, while the output stays in I420 order.
                    vPlane[i] = nv21Data[frameSize + 2 * i];        // V
                    uPlane[i] = nv21Data[frameSize + 2 * i + 1];    // U
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(rasterType), rasterType, null);
        }
        return image;
    }
    
    
    /// <summary>
    /// Copies from the Mat's data pointer, so the Mat must be continuous and already in the image's
    /// layout; CopyFrom decides how many bytes are read.
    /// </summary>
    private static void CopyData(Mat mat, RasterImage.RasterImage image)
    {
        image.CopyFrom(mat.Data);
    }

    /// <summary>
    /// Returns a new Mat of the same shape, which the caller owns and must dispose.
    /// </summary>
    private static unsafe Mat I420ToNv21(Mat i420Mat)
    {
        var nv21Mat = new Mat(i420Mat.Rows, i420Mat.Cols, MatType.CV_8UC1);
        var src = (byte*)i420Mat.Data.ToPointer();
        var dst = (byte*)nv21Mat.Data.ToPointer();
        // The Mat rows hold 3/2 of the frame height, so rows*2/3 recovers the luma height.
        var frameSize = i420Mat.Cols * (i420Mat.Rows * 2 / 3);
        var uvSize = frameSize / 4;

        // Copy Y channel
        Buffer.MemoryCopy(src, dst, frameSize, frameSize);

        // I420 keeps U at frameSize and V at frameSize+uvSize, while NV21 interleaves the two with
        // V first. For i = 0, the V byte at frameSize+uvSize lands at frameSize and the U byte at
        // frameSize lands right after it.
        for (var i = 0; i < uvSize; i++) {
            dst[frameSize + 2 * i] = src[frameSize + uvSize + i];    // V
            dst[frameSize + 2 * i + 1] = src[frameSize + i];         // U
        }
        return nv21Mat;
    }
}
