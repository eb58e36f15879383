/*
 * Draws a debug view of one frame's analytics result onto an OpenCV image: a text line per event,
 * a box per object and a half-weight heatmap overlay. Events come first because a heatmap update
 * event hands its data to the overlay, which is blended last, over the object boxes. Objects are
 * dispatched by exact runtime type to a configured drawer, and every other type gets a plain box.
 * The overlay keeps its last data, so it also appears on later frames until replaced.
 */
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal class DebugSceneDrawer
    {
        private readonly IOverlay<HeatMapData> _heatmapOverlay = new HeatmapOverlay();

        private readonly ObjectDrawer _anyObjectDrawer = new AnyObjectDrawer();

        /// <summary>
        /// Tracked objects are drawn with ID label and trajectory; faces get a colour derived from
        /// their ID.
        /// </summary>
        private readonly Dictionary<Type, ObjectDrawer> _objectDrawers = new()
        {
            [typeof(TrackedObject)] = new TrackedObjectDrawer
            {
                DrawObjectID = true,
                DrawTrajectory = true
            },
            [typeof(FaceObject)] = new FaceObjectDrawer
            {
                Multicolor = true
            }
        };

        public void Draw([NotNull] Mat image, [NotNull] FrameResult frameResult)
        {
            DrawEvents(image, frameResult.Events);
            DrawObjects(image, frameResult.Objects);
            DrawOverlays(image);
        }

        private void DrawOverlays([NotNull] Mat frame)
        {
            _heatmapOverlay.Draw(frame);
        }

        private void DrawEvents([NotNull] Mat frame, [NotNull] IReadOnlyList<AnalyticsEvent> events)
        {
            // Labels start 10 px from the left and top and move down 20 px per event, so the third
            // event's text sits at y = 50.
            var yPos = 10;

            foreach (var analyticsEvent in events)
            {
                string eventTitle;

                switch (analyticsEvent)
                {
                    case HeatMapStoreEvent heatMapStoreEvent:
                        DrawEventText(frame, "HEATMAP ARCHIVE", 10, yPos);
                        break;
                    case HeatMapUpdateEvent heatMapUpdateEvent:
                        DrawEventText(frame, "HEATMAP REALTIME", 10, yPos);
                        _heatmapOverlay.Update(heatMapUpdateEvent.Data);
                        break;
                    default:
                        eventTitle = analyticsEvent.GetType().Name;
                        DrawEventText(frame, eventTitle, 10, yPos);
                        break;
                }
                yPos += 20;
            }
        }

        [Conditional("DEBUG")]
        private static void ShowHeatmapStore(HeatMapData map)
        {
            Cv2.NamedWindow("HEATMAP ARCHIVE");
            using var image = Mat.FromPixelData(map.Height, map.Width, MatType.CV_32FC1, map.Data);
            Cv2.ImShow("HEATMAP ARCHIVE", image);
        }

        private void DrawEventText([NotNull] Mat frame, [NotNull] string text, int x, int y) =>
            Cv2.PutText(frame, text, new Point(x, y), HersheyFonts.HersheyPlain, 1.0f, Scalar.Red);

        private void DrawObjects([NotNull] Mat frame, [NotNull] IReadOnlyList<AnalyticsObject> objects)
        {
            foreach (var obj in objects)
            {
                var type = obj.GetType();
                // An exact type match is required, so a subclass of TrackedObject or FaceObject
                // falls through to _anyObjectDrawer.
                if (_objectDrawers.TryGetValue(type, out var drawer))
                {
                    drawer.DrawObject(frame, obj);
                }
                else
                {
                    _anyObjectDrawer.DrawObject(frame, obj);
                }
            }
        }
    }
}
