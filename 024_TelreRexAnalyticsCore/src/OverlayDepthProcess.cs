/*
 * Converts color-coded depth images to float depth and back, and rewrites an original depth image
 * where an overlay has depth. The RasterImage overloads wrap the rasters' buffers as BGR Mats and
 * pass them to the Mat overload. That overload decodes both images, averages the original depth
 * over the overlay's nonzero pixels, and subtracts the overlay depth from that mean inside the
 * mask. It then re-encodes the result into the original image in place and returns the mean.
 */
using OpenCvSharp;

namespace TelreRex.Analytics.Core;

public class OverlayDepthProcess
{
    /// <summary>
    /// DEPTH_SCALE is the reciprocal of UM_TO_GUOMI_SCALE, so encoding undoes the tenfold scaling
    /// applied by decoding.
    /// </summary>
    private const float DEPTH_SCALE = 0.1f;
    private const float UM_TO_GUOMI_SCALE = 10f;
    /// <summary>
    /// These levels split the 0 to 765 code range into four color segments.
    /// </summary>
    private const float COLOR_LEVEL1 = 255f;
    private const float COLOR_LEVEL2 = 510f;
    private const float COLOR_LEVEL3 = 637f;
    private const float COLOR_LEVEL4 = 765f;

    public float Processing(Mat originalBgr, RasterImage overlay)
    {
        // FromPixelData wraps the raster's memory rather than copying it, so the raster must hold
        // packed BGR24 pixels and stay alive during the call.
        using var overlayBgr = Mat.FromPixelData(overlay.Height, overlay.Width, MatType.CV_8UC3, overlay.Data.DangerousGetHandle());
        return Processing(originalBgr, overlayBgr);
    }
    
    public float Processing(RasterImage original, RasterImage overlay)
    {
        // Because the original is wrapped in place, the processed depth overwrites the original
        // raster's pixels.
        using var originalBgr = Mat.FromPixelData(original.Height, original.Width, MatType.CV_8UC3, original.Data.DangerousGetHandle());
        using var overlayBgr = Mat.FromPixelData(overlay.Height, overlay.Width, MatType.CV_8UC3, overlay.Data.DangerousGetHandle());
        return Processing(originalBgr, overlayBgr);
    }
    
    public float Processing(Mat originalBgr, Mat overlayBgr)
    {
        DecodingBgrToFloatByRows(originalBgr, out var originalGray32F);
        DecodingBgrToFloatByRows(overlayBgr, out var overlayGray32F);
        // Overlay pixels that decode to zero, that is black ones, are left out of both the mean
        // and the subtraction.
        using var overlayMask = overlayGray32F.GreaterThan(0);
        var meanOfOverlay = Cv2.Mean(originalGray32F, overlayMask);
        var meansOriginalValue= (float)meanOfOverlay.Val0;
        // Cloning keeps the original depth at unmasked pixels, since Subtract writes only where
        // the mask is set.
        using var uMesh = originalGray32F.Clone();
        // For example, a mean of 3000 and an overlay depth of 1000 give 2000 at that pixel; a
        // result of zero or less later encodes as black.
        Cv2.Subtract(meanOfOverlay, overlayGray32F, uMesh, overlayMask);
        CodingBgrByRows(uMesh, originalBgr);
        originalGray32F.Dispose();
        overlayGray32F.Dispose();
        return meansOriginalValue;
    }

    internal static unsafe void CodingBgrByRows(Mat floatDepth, Mat bgrDepth)
    {
        var size = floatDepth.Size();
        var width = size.Width;
        var height = size.Height;
        for (var y = 0; y < height; y++)
        {
            var bgrBufPtr = (Vec3b*)bgrDepth.Ptr(y).ToPointer();
            var floatBufPtr = (float*)floatDepth.Ptr(y).ToPointer();
            for (var x = 0; x < width; x++)
            {
                // A default Vec3b is black, so scaled values of zero or less, or above 765, stay
                // black.
                var bgrPixel = new Vec3b();
                var floatPixelValue = floatBufPtr[x];
                // For example, 3000 scales to 300, which falls in the second segment: G = 255 - 45
                // = 210, R = 45, B = 0.
                floatPixelValue *= DEPTH_SCALE;
                if (floatPixelValue > 0)
                {
                    switch (floatPixelValue)
                    {
                        case <= COLOR_LEVEL1:
                            bgrPixel[0] = (byte)(255 - floatPixelValue);
                            bgrPixel[1] = (byte)floatPixelValue;
                            break;
                        case <= COLOR_LEVEL2:
                            bgrPixel[1] = (byte)(255 - (floatPixelValue - COLOR_LEVEL1));
                            bgrPixel[2] = (byte)(floatPixelValue - COLOR_LEVEL1);
                            break;
                        case <= COLOR_LEVEL3:
                            bgrPixel[2] = (byte)(255 - (floatPixelValue - COLOR_LEVEL2));
                            break;
                        case <= COLOR_LEVEL4:
                            bgrPixel[0] = (byte)(floatPixelValue - COLOR_LEVEL3);
                            bgrPixel[2] = (byte)128;
                            break;
                    }
                }
                bgrBufPtr[x] = bgrPixel;
            }
        }
    }

    internal static unsafe void DecodingBgrToFloatByRows(Mat bgrDepth, out Mat floatDepth)
    {
        var size = bgrDepth.Size();
        floatDepth = new Mat(size, MatType.CV_32FC1);
        var s = floatDepth.Size();
        var width = s.Width;
        var height = s.Height;
        for (var y = 0; y < height; y++)
        {
            var bgrBufPtr = (Vec3b*)bgrDepth.Ptr(y).ToPointer();
            var floatBufPtr = (float*)floatDepth.Ptr(y).ToPointer();
            for (var x = 0; x < width; x++)
            {
                var bgr = bgrBufPtr[x];

                var depthValue = 0f;
                // The tests run in this order so that each segment's colors map back: B=0, G=210,
                // R=45 fails the first two tests and gives 255 + 45 = 300, and 300 times 10
                // restores 3000.
                if (bgr[0] == 0 && bgr[1] == 0 && bgr[2] == 0)
                    depthValue = 0;
                else if (bgr[0] > 0 && bgr[2] == 0)
                    depthValue = bgr[1];
                else if (bgr[1] > 0 && bgr[0] == 0)
                    depthValue = COLOR_LEVEL1 + bgr[2];
                else if (bgr[2] > 128)
                    depthValue = COLOR_LEVEL2 + (255 - bgr[2]);
                else
                    depthValue = COLOR_LEVEL3 + bgr[0];
                // Example: B=105, G=150, R=0 decodes to 150, which becomes 1500 here.
                depthValue *= UM_TO_GUOMI_SCALE;
                floatBufPtr[x] = depthValue;
            }
        }
    }
}
