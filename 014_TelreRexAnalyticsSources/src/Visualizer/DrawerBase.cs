/*
 * Base for the visualizer drawers. It turns a box given as fractions of the frame size into a
 * pixel rectangle by scaling and truncating; for example, X 0.25 and Width 0.1 on a 1920-wide
 * frame give x 480 and width 192.
 */
using JetBrains.Annotations;
using OpenCvSharp;
using RectangleF = System.Drawing.RectangleF;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal abstract class DrawerBase
    {
        protected static Rect GetRect([NotNull] Mat frame, RectangleF box)
        {
            var x = (int)(box.X * frame.Width);
            var y = (int)(box.Y * frame.Height);
            var w = (int)(box.Width * frame.Width);
            var h = (int)(box.Height * frame.Height);
            return new Rect(new Point(x, y), new Size(w, h));
        }
    }
}
