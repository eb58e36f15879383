using System.Drawing;
using JetBrains.Annotations;
using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer;

internal static partial class CvHelper
{
    /// <summary>
    /// Draws a line through points given as fractions of the frame, as the rules and trajectories
    /// hold them.
    /// </summary>
    public static void DrawPolyline([NotNull] this Mat img, [NotNull] IEnumerable<PointF> points, Scalar color, int thickness = 1) =>
        img.DrawPolyline(points.Select(img.ToRelativePoint), color, thickness);

    public static void DrawPolygon([NotNull] this Mat img, [NotNull] IEnumerable<PointF> points, Scalar color, int thickness = 1) =>
        img.DrawPolygon(points.Select(img.ToRelativePoint), color, thickness);
}
