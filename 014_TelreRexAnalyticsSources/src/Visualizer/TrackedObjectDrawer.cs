/*
 * Draws an analytics object as a 2-pixel box in the drawer's Color. Its trajectory polyline can
 * optionally be drawn beneath the box, and a filled label with the last 8 hex digits of its ID can
 * be drawn over it.
 */
using TelreRex.Analytics.Core;
using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal partial class TrackedObjectDrawer : ObjectDrawer
    {
        public bool DrawObjectID { get; set; }

        public bool DrawTrajectory { get; set; }

        public override void DrawObject(Mat frame, AnalyticsObject obj)
        {
            if (DrawTrajectory && obj is TrackedObject trackedObj)
            {
                // Skipped when the trajectory is null or empty, because the null-conditional
                // comparison is then false.
                if (trackedObj.Trajectory?.Count > 0)
                    CvHelper.DrawPolyline(frame, trackedObj.Trajectory, Color);
            }

            var objRect = GetRect(frame, obj);
            Cv2.Rectangle(frame, objRect, Color, 2);

            if (DrawObjectID)
            {
                // A filled 63x9 strip at the box's top-left corner forms the background for the
                // black ID text drawn over it.
                Cv2.Rectangle(frame, new Rect(objRect.X, objRect.Y, 63, 9), Color, -1);
                var objectID = GetID(obj.ID);
                Cv2.PutText(frame, objectID, new Point(objRect.X - 1,
                    objRect.Y + 8), HersheyFonts.HersheyPlain, 0.8, Scalar.Black);
            }
        }
    }
}
