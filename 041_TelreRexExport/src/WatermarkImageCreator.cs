/*
 * Produces a watermark. CreateWatermarkImage draws text along the diagonal of a black bitmap,
 * GetWatermarkBrightness turns a bitmap into one brightness byte per pixel, and GetFontSize scales
 * a base font size to the frame resolution.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace TelreRex.Export;

public static class WatermarkImageCreator
{
    /// <summary>
    /// The output is row-major, with index x + y × width. Brightness is Color.GetBrightness, from 0
    /// to 1, scaled by the maximum and truncated: white gives 235 and black gives 0.
    /// </summary>
    public static byte[] GetWatermarkBrightness(Bitmap watermarkBitmap,
        byte watermarkMaxBrightness = 235)
    {
        var brightnessByteArray = new byte[watermarkBitmap.Width *
                                      watermarkBitmap.Height];
        for (var y = 0; y < watermarkBitmap.Height; y++)
        {
            for (var x = 0; x < watermarkBitmap.Width; x++)
            {
                var pixel = watermarkBitmap.GetPixel(x, y);
                var index = x + y * watermarkBitmap.Width;

                var brightness = pixel.GetBrightness() * watermarkMaxBrightness;
                brightnessByteArray[index] = (byte)brightness;
            }
        }

        return brightnessByteArray;
    }

    public static Bitmap CreateWatermarkImage(
        int watermarkWidth, int watermarkHeight, string watermarkText, Font font)
    {
        var result = new Bitmap(watermarkWidth, watermarkHeight);
        BitmapData data;

        using (var graph = Graphics.FromImage(result))
        {
            graph.Clear(Color.Black);
            // The angle of the diagonal from top-left to bottom-right: 1920 × 1080 gives about
            // 29.4 degrees.
            var angle =
                Math.Atan((double)result.Height / (double)result.Width) *
                (180 / Math.PI);
            // Half the diagonal length. After the rotation, the point (startX, 0) lies on the
            // diagonal at the image center, where the centered text is placed. For 1920 × 1080
            // this is about 1101.
            var startX = Math.Sqrt(result.Height * result.Height +
                                   result.Width * result.Width) /
                         2;

            var format = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
            };

            graph.RotateTransform((float)angle);

            // The text gets a 4-pixel white outline with round joins and is then filled with gray.
            var pen = new Pen(Color.White, 4) { LineJoin = LineJoin.Round };

            using (var path = new GraphicsPath())
            {
                path.AddString(watermarkText, font.FontFamily, (int)font.Style,
                    font.Size, new PointF((float)startX, 0), format);
                graph.DrawPath(pen, path);
                graph.FillPath(Brushes.Gray, path);
            }
            graph.ResetTransform();
        }

        // The pixels are locked as 32-bit RGB so a bitmap can be wrapped over the same memory.
        data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height),
            ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);

        // The returned bitmap is a copy of the locked pixel memory of the first bitmap, so the
        // first bitmap can be released.
        try
        {
            using (var view = new Bitmap(watermarkWidth, watermarkHeight, data.Stride, PixelFormat.Format32bppRgb,data.Scan0))
            {
                return new Bitmap(view);
            }
        }
        finally
        {
            result.UnlockBits(data);
            result.Dispose();
        }
    }

    public static int GetFontSize(int frameWidth, int frameHeight, int fontSizeBase = 24)
    {
        // The larger of the width and height ratios to 1920 × 1080 is used. With the default base,
        // 3840 × 2160 gives 48 and 1280 × 720 gives 16.
        var coefficient = Math.Max(frameWidth / 1920f, frameHeight / 1080f);
        return (int)(fontSizeBase * coefficient);
    }
}
