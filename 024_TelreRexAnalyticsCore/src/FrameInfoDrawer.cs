/*
 * Draws height, area and volume text onto a YUV I420 raster image in place. The image is converted
 * to BGR for drawing with OpenCV, then converted back into the original buffer. Each value above
 * zero gets its own line of text.
 */
using OpenCvSharp;

using CommonFrameInfo = TelreRex.Analytics.Core.Services.OverlayFrameInfo;

namespace TelreRex.Analytics.Core;

public class FrameInfoDrawer
{
    private const Double FontScale = 1d;
    private const Int32 FontSize = 2;
    private const HersheyFonts Font = HersheyFonts.HersheyComplex;
    private const LineTypes LineType = LineTypes.AntiAlias;
    private readonly Scalar _color = new(255, 255, 255);

    public void InfoDrawing(RasterImage original, CommonFrameInfo? frameInfo, Double x0, Double y0)
    {
        if (frameInfo == null) return;

        // An I420 buffer holds the full-size Y plane plus two quarter-size chroma planes, so it is
        // 1.5 × Height rows of Width bytes. For example, a 640×480 image gives 720 rows.
        using var mat = Mat.FromPixelData(
            original.Height + original.Height / 2, original.Width, MatType.CV_8UC1, original.Data.DangerousGetHandle());
        using var bgr = mat.CvtColor(ColorConversionCodes.YUV2BGR_I420);
        var point = new Point(x0, y0);

        // Each shown value moves the text down 30 pixels so the lines stack. Zero or negative
        // values are skipped and take no line.
        if (frameInfo.Height > 0)
        {
            point.Y += 30;
            // The value is divided by 1000 and rounded to 3 places, so 1750 becomes "H: 1.75 m".
            var height = (float)Math.Round(frameInfo.Height / 1000f, 3);
            var text = "H: " + height + " m";
            Cv2.PutText(bgr, text, point, Font, FontScale, _color, FontSize, LineType);
        }

        if (frameInfo.Area > 0)
        {
            point.Y += 30;
            // The value is divided by a million and rounded to 2 places, so 2500000 becomes "A:
            // 2.5 m^2".
            var area = (float)Math.Round(frameInfo.Area / 1000000f, 2);
            var text = "A: " + area + " m^2";
            Cv2.PutText(bgr, text, point, Font, FontScale, _color, FontSize, LineType);
        }

        if (frameInfo.Volume > 0)
        {
            point.Y += 30;
            var volume = (float)Math.Round(frameInfo.Volume / 1000000f, 2);
            var text = "V: " + volume + " l";
            Cv2.PutText(bgr, text, point, Font, FontScale, _color, FontSize, LineType);
        }

        // Text is drawn only on the BGR copy, so converting back into mat is what puts it into the
        // original image memory.
        Cv2.CvtColor(bgr, mat, ColorConversionCodes.BGR2YUV_I420);
    }
}
