/*
 * Moves RasterImage pixels into OpenCV Mats and adds small drawing and lookup helpers. ToMat
 * builds a Mat over the image's own pixel pointer. Because of that, ToResizedCopyMat returns a new
 * Mat in both of its branches, either a clone or a resized copy, and the caller owns and must
 * dispose it.
 */
using System.Drawing;
using TelreRex.Analytics.Core;
using JetBrains.Annotations;
using OpenCvSharp;
using Point = OpenCvSharp.Point;

namespace TelreRex.Analytics.Sources.Visualizer;

internal static partial class CvHelper
{
    [Pure]
    [NotNull]
    public static Mat ToResizedCopyMat([NotNull] this RasterImage img, int maxSize)
    {
        // The image is only cloned when both sides fit. With maxSize 640, a 640x480 image is
        // cloned and a 1920x1080 one is resized.
        if (img.Width <= maxSize && img.Height <= maxSize)
            return CloneImage(img);

        return ResizeImage(img, maxSize);
    }
    
    [Pure]
    [NotNull]
    private static Mat CloneImage([NotNull] RasterImage img)
    {
        using var srcMat = CvHelper.ToMat(img);
        return srcMat.Clone();
    }
    
    [Pure]
    [NotNull]
    private static Mat ResizeImage([NotNull] RasterImage img, int maxSize)
    {
        using var srcMat = CvHelper.ToMat(img);
        var size = ImageHelper.CalculateImageSize(maxSize, maxSize, img.Width, img.Height);
        // The target is 8-bit, three-channel, the same layout that ToMat assumes for the source.
        var resizedMat = new Mat(size.Height, size.Width, MatType.CV_8UC3);
        Cv2.Resize(srcMat, resizedMat, resizedMat.Size(), 0, 0, InterpolationFlags.Linear);
        return resizedMat;
    }

    [Pure]
    [NotNull]
    public static Mat ToMat([NotNull] this RasterImage img)
    {
        // No row step is passed, so rows are read as Width × 3 bytes apart. The image data must
        // use that packed layout.
        return Mat.FromPixelData(img.Height, img.Width, MatType.CV_8UC3, img.DataPtr);
    }
    
    public static void DrawPolyline([NotNull] this Mat img, [NotNull] IEnumerable<Point> points, Scalar color, int thickness = 1)
    {
        Cv2.Polylines(img, [points], false, color, thickness);
    }
    
    public static void DrawPolygon([NotNull] this Mat img, [NotNull] IEnumerable<Point> points, Scalar color, int thickness = 1)
    {
        Cv2.Polylines(img, [points], true, color, thickness);
    }
    
    /// <summary>
    /// pt is taken as a fraction of the image size. For example, (0.5, 0.25) on a 640x480 Mat
    /// becomes the pixel (320, 120).
    /// </summary>
    public static Point ToRelativePoint([NotNull] this Mat img, PointF pt)
    {
        return new Point(pt.X * img.Width, pt.Y * img.Height);
    }

    [Pure]
    [CanBeNull]
    public static T? TryGet<T>([NotNull] this IReadOnlyList<T> array, int idx)
        where T : class
    {
        // An index outside the list returns null instead of throwing. This lets ids taken from
        // events be looked up without checking them first.
        if (idx < 0 || idx >= array.Count)
            return null;
        return array[idx];
    }
}
