/*
 * Keeps the latest heatmap as a colour image and blends it over frames. Update converts heat
 * values to BGR with a linear blue-to-red colorizer and copies them into a cached Mat, which is
 * replaced only when the size changes. Draw stretches that Mat to the frame size and adds it at
 * half weight over the full-weight frame. Nothing is drawn before the first update.
 */
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using OpenCvSharp;
using System;

namespace TelreRex.Analytics.Sources.Visualizer
{
    internal class HeatmapOverlay : IOverlay<HeatMapData>
    {
        private readonly IColorizer _colorizer = Colorizer.LinearBlueToRed;

        private Mat _heatmap;

        public void Draw(Mat frame)
        {
            if (_heatmap != null)
            {
                DrawOverlay(frame, 1, _heatmap, 0.5);
            }
        }

        private static void DrawOverlay([NotNull] Mat frame, double frameOpacity, [NotNull] Mat overlay, double overlayOpacity)
        {
            using var overlayResized = new Mat(frame.Rows, frame.Cols, MatType.CV_8UC3);
            Cv2.Resize(overlay, overlayResized, overlayResized.Size(), 0, 0, InterpolationFlags.Linear);
            // AddWeighted needs the frame to match the resized 8-bit three-channel overlay in both
            // size and type.
            Cv2.AddWeighted(frame, frameOpacity, overlayResized, overlayOpacity, 0, frame);
        }

        public void Update(HeatMapData heatmapData)
        {
            SaveHeatmap(heatmapData, ref _heatmap);
        }

        private void SaveHeatmap([NotNull] HeatMapData heatmapData, [CanBeNull] ref Mat heatmap)
        {
            RasterImage img = _colorizer.ToBgr24Image(heatmapData);
            if (heatmap == null || heatmap.Width != img.Width || heatmap.Height != img.Height)
            {
                heatmap?.Dispose();
                heatmap = new Mat(img.Height, img.Width, MatType.CV_8UC3);
            }

            img.CopyTo(heatmap.Data);
        }
    }
}
