/*
 * Decodes a 3D compressed overlay into color, alpha and depth rasters with OpenCV. Decode casts
 * the input to CompressedImage3D, runs DecodeImage on the color bytes and then on the depth bytes,
 * and wraps the results with the overlay frame info. Any exception, including a failed cast or a
 * decode error, makes Decode return null instead of throwing.
 */
using TelreRex.Analytics.Core.Services;
using OpenCvSharp;

namespace TelreRex.Analytics.Core;

public class OverlayDecoder3D : IOverlayDecoder
{
    public OverlayDecodedData Decode(CompressedImage compressedImage)
    {
        try
        {
            var zImg = (CompressedImage3D)compressedImage;
            DecodeImage(zImg.Data, out var image, out var alpha);
            DecodeImage(zImg.Data3D, out var depth, out var depthAlpha);
            // Only the depth colors are kept, so the depth image's alpha plane is released here.
            depthAlpha?.Dispose();
            return new OverlayDecodedData3D(image, depth, alpha, zImg.OverlayFrameInfo);
        }
        catch (Exception)
        {
            return null;
        }
    }

    protected static void DecodeImage(byte[] data, out RasterImage image, out UnmanagedArray alpha)
    {
        image = null;
        alpha = null;
        // Unchanged keeps a fourth alpha channel when the encoded image has one.
        using var mat = Cv2.ImDecode(data, ImreadModes.Unchanged);
        Cv2.Split(mat, out var chanel);
        // Images with fewer than three channels, such as grayscale, leave both outputs null after
        // their planes are freed.
        if (chanel.Length < 3)
        {
            foreach (var m in chanel)
            {
                m.Dispose();    
            }
            return;
        }
        var b = chanel[0];
        var g = chanel[1];
        var r = chanel[2];
        var size = new Size(mat.Width, mat.Height);
        using var dest = new Mat(size, MatType.CV_8UC3);
        // Re-merging the first three planes gives a packed 8-bit three-channel buffer that matches
        // the Bgr24 raster layout and leaves out any alpha plane.
        Cv2.Merge(new[] { b, g, r }, dest);
        image = RasterImage.CreateBgr24(mat.Width, mat.Height);
        image.Data.CopyFrom(dest.Data);
        if (chanel.Length == 4)
        {
            var a = chanel[3];
            // One byte per pixel, so a 640x480 image gets a 307200-byte alpha buffer.
            alpha = new UnmanagedArray(mat.Width * mat.Height);
            alpha.CopyFrom(a.Data);
        }
        foreach (var m in chanel)
        {
            m.Dispose();    
        }
    }
}
