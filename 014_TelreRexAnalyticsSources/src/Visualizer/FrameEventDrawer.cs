/*
 * Outlines a frame event's region on the image, skipping regions that cover the whole frame once
 * inflated.
 */
using OpenCvSharp;
using System;
using System.Drawing;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal partial class FrameEventDrawer : DrawerBase
    {
        public void DrawEvent(Mat frame, IFrameEvent frameEvent)
        {
            var box = frameEvent.Region;
            var inflatedBox = ImageHelper.Inflate(box, 1);
            // Regions are fractions of the frame, so a box spanning 0..1 on both axes is the full
            // frame and is not drawn.
            if (IsFullFrame(inflatedBox)) return;
            var frameRect = GetRect(frame, inflatedBox);
            // Thickness is 0.5% of the frame width, truncated and kept within 2..18 px. A 1920 px
            // frame gives 9, 200 px gives 2 and 4000 px gives 18.
            Cv2.Rectangle(frame, frameRect, Color, (int)Math.Min(18, Math.Max(2, frame.Width * 0.005)));
        }

        private static bool IsFullFrame(RectangleF region)
        {
            return region.Left <= 0 && region.Top <= 0 && region.Right >= 1 && region.Bottom >= 1;
        }
    }
}
