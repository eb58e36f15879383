/*
 * Fallback drawer that outlines any analytics object's bounding box as a 2-pixel rectangle in the
 * drawer's Color.
 */
using TelreRex.Analytics.Core;
using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal partial class AnyObjectDrawer : ObjectDrawer
    {
        public override void DrawObject(Mat frame, AnalyticsObject obj)
        {
            var objRect = GetRect(frame, obj);
            Cv2.Rectangle(frame, objRect, Color, 2);
        }
    }
}
