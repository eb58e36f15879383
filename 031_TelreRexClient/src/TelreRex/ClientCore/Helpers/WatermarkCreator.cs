using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelreRex.ClientCore.Helpers;

/// <summary>
/// Параметры водяных знаков.
/// </summary>
public class WatermarkOptions
{
    /// <param name="watermarkText">Текст</param>
    /// <param name="fontScale">Масштаб шрифта</param>
    public WatermarkOptions(string watermarkText,
                            double fontScale = 0.05,
                            double watermarkWidthBase = 380,
                            double watermarkHeightBase = 360,
                            int maxHorizontalCount = 5,
                            int maxVerticalCount = 3)
    {
        WatermarkText = watermarkText;
        FontScale = fontScale;
        WatermarkWidthBase = watermarkWidthBase;
        WatermarkHeightBase = watermarkHeightBase;
        MaxHorizontalCount = maxHorizontalCount;
        MaxVerticalCount = maxVerticalCount;
    }

    /// <summary>
    /// Текст водяного знака.
    /// </summary>
    public string WatermarkText { get; }

    /// <summary>
    /// Масштаб шрифта, от высоты картинки считается размер шрифта.
    /// </summary>
    public double FontScale { get; }

    /// <summary>
    /// Базовое расстояние в пикселях водяного знака по горизонтали, разделенное на ширину картинки получается количество знаков по горизонтали (обычно 1).
    /// </summary>
    public double WatermarkWidthBase { get; }

    /// <summary>
    /// Базовое расстояние в пикселях водяного знака по вертикали, разделенное на высоту картинки получается количество знаков по вертикали (обычно 1).
    /// </summary>
    public double WatermarkHeightBase { get; }

    /// <summary>
    /// Максимальное количество знаков по горизонтали.
    /// </summary>
    public int MaxHorizontalCount { get; }

    /// <summary>
    /// Максимальное количество знаков по вертикали.
    /// </summary>
    public int MaxVerticalCount { get; }
}

public static class WatermarkCreator
{
    /// <summary>
    /// Наносит водяные знаки на картинку.
    /// </summary>
    /// <param name="bitmapSource"></param>
    /// <param name="options">Параметры водяного знака.</param>
    /// <returns>Новая картинка с водяным знаком.</returns>
    public static BitmapSource DrawWatermark(BitmapSource bitmapSource, WatermarkOptions options)
    {

        // Взять стиль текста из ресурсов нашего проекта.
        // Важно: можно просто вставить текст в картинку. В этом случае уже зависит от картинки. Не заметны будут водяные знаки, если будет на картинке мелкая текстура.
        if (Application.Current.TryFindResource("MahApps.Fonts.Family.Button") is not FontFamily fontFamily)
        {
            // Repeats the count with the Height property, which is in DIPs, while fontSize uses
            // pixels. At non-96 DPI the two scales differ.
            throw new ArgumentNullException(nameof(fontFamily));
        }
        var typeface = new Typeface(fontFamily.FamilyNames.First().Value);
        // Размер шрифта.
        var fontSize = bitmapSource.PixelHeight * options.FontScale;

        // The count rounds width over base, is at least 1 and is capped by the maximum. For
        // example, 1920/380 rounds to 5, which gives 5 columns.
        int wmHmCount = (int)Math.Max(Math.Round(bitmapSource.Width / options.WatermarkWidthBase), 1); // Количество водяных знаков по горизонтали.
        int wmVmCount = (int)Math.Max(Math.Round(bitmapSource.Height / options.WatermarkHeightBase), 1); // Количество водяных знаков по вертикали.
        wmHmCount = Math.Min(wmHmCount, options.MaxHorizontalCount);
        wmVmCount = Math.Min(wmVmCount, options.MaxVerticalCount);
        var wmHmOffset = bitmapSource.Width / wmHmCount; // Расстояние между водяными знаками по горизонтали.
        var wmVmOffset = bitmapSource.Height / wmVmCount; // Расстояние между водяными знаками по вертикали.
        // The text may span the diagonal of one grid cell minus one font size. For example, with
        // 384×360 cells and a 54-pixel font, sqrt(384²+360²)-54 ≈ 472.
        var maxTextWidth = Math.Sqrt(wmVmOffset * wmVmOffset + wmHmOffset * wmHmOffset) - fontSize;
        // Угол наклона линии (под этим углом будут выводиться текст в одну строчку).
        var angle = Math.Atan(wmVmOffset / wmHmOffset) * (180 / Math.PI);

        var drawingVisualImage = new DrawingVisual();
        using (var dc = drawingVisualImage.RenderOpen())
        {
            dc.DrawImage(bitmapSource, new Rect(0, 0, bitmapSource.Width, bitmapSource.Height));
        }

        var drawingVisualWm = new DrawingVisual();
        using (var dc = drawingVisualWm.RenderOpen())
        {
            var pixelsPerDip = VisualTreeHelper.GetDpi(drawingVisualWm).PixelsPerDip;
            // MaxLineCount 1 with no trimming keeps the login on one line. Text longer than
            // maxTextWidth is cut off rather than wrapped.
            var formattedText = new FormattedText(options.WatermarkText, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Gray, pixelsPerDip)
            {
                Trimming = TextTrimming.None,
                MaxTextWidth = maxTextWidth,
                TextAlignment = TextAlignment.Center,
                MaxLineCount = 1
            };
            // A single opacity push covers every mark and is popped after the loops.
            dc.PushOpacity(0.4);
            var pen = new Pen(Brushes.White, 2)
            {
                DashCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round,
                LineJoin = PenLineJoin.Round,
                StartLineCap = PenLineCap.Round
            };
            var wmPoint = new Point
            {
                // Старт рисования водяных знаков.
                X = (bitmapSource.Width - wmHmCount * wmHmOffset) / 2 + fontSize,
                Y = (bitmapSource.Height - wmVmCount * wmVmOffset) / 2
            };

            for (int i = 0; i < wmHmCount; i++)
            {
                for (int j = 0; j < wmVmCount; j++)
                {
                    var geom = formattedText.BuildGeometry(new Point(i * wmHmOffset + wmPoint.X, j * wmVmOffset + wmPoint.Y));
                    // Rotation is around each mark's own origin, so every label tilts in place.
                    // The matching Pop must follow each draw.
                    dc.PushTransform(new RotateTransform(angle, i * wmHmOffset + wmPoint.X, j * wmVmOffset + wmPoint.Y));
                    // The white stroke goes first and the gray fill on top, giving an outline that
                    // stays visible on both light and dark images.
                    dc.DrawGeometry(null, pen, geom);
                    dc.DrawGeometry(Brushes.Gray, null, geom);
                    dc.Pop();
                }
            }
            dc.Pop();
        }

        // Renders into a new Pbgra32 bitmap of the source's pixel size and DPI, so the input image
        // is never modified.
        var renderTarget = new RenderTargetBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, PixelFormats.Pbgra32);
        renderTarget.Render(drawingVisualImage);
        renderTarget.Render(drawingVisualWm);

        return renderTarget;
    }
}
