/*
 * Blends a BGR overlay into an I420 (YUV) frame inside a destination rectangle, weighting each
 * pixel by a separate 8-bit alpha plane. The public method wraps the frame, overlay and alpha
 * buffers as OpenCV Mats, converts the frame to BGR and resizes the overlay and alpha to the
 * rectangle when their sizes differ. It then blends the part of the rectangle that overlaps the
 * frame and converts the result back into the frame's own buffer.
 */
using OpenCvSharp;
using System;
using System.Drawing;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class AlphaBlender: IAlphaBlender
    {
        public void AlphaBlending(RasterImage original, RasterImage overlay, UnmanagedArray alpha, Rectangle dest)
        {
            // An I420 frame is one 8-bit plane with Height full-size luma rows followed by
            // Height/2 rows holding the two quarter-size chroma planes, so 480 rows of image need
            // 720 rows here.
            using (var originalYUV = Mat.FromPixelData(original.Height + original.Height / 2, original.Width, MatType.CV_8UC1, original.Data.DangerousGetHandle()))
            using (var originalBGR = originalYUV.CvtColor(ColorConversionCodes.YUV2BGR_I420))
            using (var overlayBGR = Mat.FromPixelData(overlay.Height, overlay.Width, MatType.CV_8UC3, overlay.Data.DangerousGetHandle()))
            using (var overlayAlpha = Mat.FromPixelData(overlay.Height, overlay.Width, MatType.CV_8UC1, alpha.DangerousGetHandle()))
            {
                // Overlay and alpha are resized together, so each alpha value stays aligned with
                // its overlay pixel.
                if (dest.Width != overlayBGR.Width || dest.Height != overlayBGR.Height)
                {
                    var sz = Convert(dest.Size);
                    using (var resizedBGR = overlayBGR.Resize(sz, 0, 0, InterpolationFlags.Linear))
                    using (var resizedAlpha = overlayAlpha.Resize(sz, 0, 0, InterpolationFlags.Linear))
                    AlphaBlending(originalBGR, resizedBGR, resizedAlpha, dest);
                }
                else AlphaBlending(originalBGR, overlayBGR, overlayAlpha, dest);

                // Writing into originalYUV puts the blended image back into the caller's raster.
                Cv2.CvtColor(originalBGR, originalYUV, ColorConversionCodes.BGR2YUV_I420);
            }
        }

        private static void AlphaBlending(Mat originalBGR, Mat overlayBGR, Mat overlayAlpha, Rectangle dest)
        {
            // Clipping to the frame keeps selections in range: dest (-10,5,100,50) on a 640x480
            // frame gives (0,5,90,50).
            var originalRect = Rectangle.Intersect(dest, new Rectangle(0, 0, originalBGR.Width, originalBGR.Height));
            if (originalRect.IsEmpty) return;

            var originalSelection = new Rect(originalRect.X, originalRect.Y, originalRect.Width, originalRect.Height);
            // Shifting by -dest moves the clipped area into overlay coordinates, (0,5,90,50)
            // becoming (10,0,90,50).
            originalRect.Offset( -dest.X, -dest.Y);
            var resizedSelection = new Rect(originalRect.X, originalRect.Y, originalRect.Width, originalRect.Height);

            using (var original = new Mat(originalBGR, originalSelection))
            using (var overlay = new Mat(overlayBGR, resizedSelection))
            using (var alpha = new Mat(overlayAlpha, resizedSelection))
            {
                using (var alphaBGR = new Mat())
                {
                    Cv2.Merge(new[] { alpha, alpha, alpha }, alphaBGR);

                    Cv2.Multiply(overlay, alphaBGR, overlay, 1 / 255.0);
                    Cv2.Subtract(new Scalar(255, 255, 255), alphaBGR, alphaBGR);
                    Cv2.Multiply(original, alphaBGR, original, 1 / 255.0);
                    // The mask adds the weighted overlay only where alpha is nonzero; at alpha
                    // 128, overlay 200 and original 100 give about 100 + 50 = 150.
                    Cv2.Add(original, overlay, original, alpha);
                }
            }
        }

        private static OpenCvSharp.Size Convert(System.Drawing.Size size)
        {
            return new OpenCvSharp.Size(size.Width, size.Height);
        }
    }
}
