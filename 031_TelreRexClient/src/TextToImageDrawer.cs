/*
 * Draws up to five lines of white, shadowed text in the top-left corner of an event snapshot. The
 * lines are the timestamp, the channel, the event type, then event-specific values such as a
 * number, groups, face identification or a speed or temperature reading. Each line goes through
 * DrawText, which renders the whole current image plus that one line into a new bitmap. So every
 * line yields a fresh image rather than changing the input.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

using TelreRex.Client.Localization;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace TelreRex.Client;

public static class TextToImageDrawer
{
    private static readonly Typeface Typeface = new("Segoe UI");
    private static readonly Brush TextBrush = Brushes.White;

    public static BitmapSource DrawInfoFromAnalyticsEvent(this BitmapSource bitmapSource, AnalyticsEventViewModel eventInstance)
    {
        // The font scales with image height. A 720-pixel image gives a font size of 36, line
        // spacing of 39.6, and lines at y = 5, 44.6, 84.2, 123.8 and 163.4.
        var fontSize = bitmapSource.PixelHeight * 0.05;

        // Used only for the default case. Speed and temperature events get a formatted reading,
        // and any other event returns the image unchanged.
        BitmapSource DrawUnits(AnalyticsEvent analyticsEvent, Point point)
        {
            MeasurementUnitsSettings units = eventInstance.UnitsSettings;
            switch (analyticsEvent)
            {
                case SpeedDetectedEvent speedEvent:
                    {
                        var speedText = units.Speed.Format(speedEvent.Speed, CultureInfo.CurrentUICulture);
                        return bitmapSource.DrawText(speedText, point, fontSize);
                    }
                case TemperatureDetectedEvent temperatureEvent:
                    {
                        var temperatureText = units.Temperature.Format(temperatureEvent.Temperature, CultureInfo.CurrentUICulture);
                        // A null mask flag counts as no mask.
                        if (temperatureEvent.HasFaceMask == null || temperatureEvent.HasFaceMask == false)
                            temperatureText += " без маски";
                        else
                            temperatureText += " в маске";
                        return bitmapSource.DrawText(temperatureText, point, fontSize);
                    }
            }

            return bitmapSource;
        }

        var lineSize = fontSize * 1.1;
        var firstLinePoint = new Point(5, 5);
        var secondLinePoint = new Point(firstLinePoint.X, firstLinePoint.Y + lineSize);
        var thirdLinePoint = new Point(secondLinePoint.X, secondLinePoint.Y + lineSize);

        bitmapSource = bitmapSource.DrawText(eventInstance.Timestamp.ToString("G"), firstLinePoint, fontSize);
        bitmapSource = bitmapSource.DrawText(eventInstance.ChannelName, secondLinePoint, fontSize);

        // Face events skip the type name here because their third line holds the identification
        // state instead.
        if (eventInstance is not FaceDetectedEventViewModel)
            bitmapSource = bitmapSource.DrawText(EventTypeDefaultNames.GetName(eventInstance), thirdLinePoint, fontSize);

        var fourthLinePoint = new Point(thirdLinePoint.X, thirdLinePoint.Y + lineSize);
        var fifthLinePoint = new Point(thirdLinePoint.X, fourthLinePoint.Y + lineSize);

        switch (eventInstance)
        {
            case NumberEventViewModel numberEventViewModel:
                {
                    bitmapSource = bitmapSource.DrawText(numberEventViewModel.Number ?? "", fourthLinePoint, fontSize);
                    if (numberEventViewModel is CarNumberEventViewModel carNumberEvent)
                    {
                        // A missing car properties object gives an empty list, so no group line is
                        // drawn.
                        var groups = carNumberEvent.CarProperties?.Groups ?? [];
                        if (groups.Any())
                            bitmapSource = bitmapSource.DrawText((string.Join(",", groups.Select(x => x.Name))) ?? "", fifthLinePoint, fontSize);
                    }

                    break;
                }
            case FaceDetectedEventViewModel faceEvent:
                {
                    var personStateMessage = faceEvent.PersonData != null ? Global.Language.EventImageTooltip_FaceIdentified : Global.Language.EventImageTooltip_FaceNotIdentified;
                    bitmapSource = bitmapSource.DrawText(personStateMessage, thirdLinePoint, fontSize);
                    if (faceEvent.PersonData != null && !string.IsNullOrWhiteSpace(faceEvent.PersonData.Readable))
                    {
                        var identityValue = faceEvent.PersonData.Readable;
                        bitmapSource = bitmapSource.DrawText(identityValue ?? "", fourthLinePoint, fontSize);
                    }

                    // A face without person data, or with a null group list, gets no group line.
                    var faceGroups = faceEvent.PersonData?.GroupList ?? [];
                    if (faceGroups.Any())
                        bitmapSource = bitmapSource.DrawText((string.Join(",", faceGroups.Select(x => x.Name))) ?? "", fifthLinePoint, fontSize);
                    break;
                }
            // A code view model whose event is not a recognized code falls through to default and
            // gets the units line instead.
            case CodeEventViewModel codeEventViewModel when eventInstance.Event is CodeRecognizedEvent:
                {
                    bitmapSource = bitmapSource.DrawText(codeEventViewModel.Number ?? "", fourthLinePoint, fontSize);
                    break;
                }
            default:
                bitmapSource = DrawUnits(eventInstance.Event, fourthLinePoint);
                break;
        }

        return bitmapSource;
    }

    public static BitmapSource DrawText(this BitmapSource bitmapSource, string text, Point point, double fontSize = 12)
    {
        var dropShadows = CreateDropShadowEffect();

        var baseVisual = new DrawingVisual();
        using (var dc = baseVisual.RenderOpen())
            dc.DrawImage(bitmapSource, new Rect(0, 0, bitmapSource.Width, bitmapSource.Height));

        // The shadow applies only to the text layer, so the image itself is not shadowed.
        var visual = new DrawingVisual { Effect = dropShadows };
        using (var dc = visual.RenderOpen())
        {
            var dpi = VisualTreeHelper.GetDpi(visual);
            // Limited to one line; text wider than the space to the right of the point is cut with
            // an ellipsis.
            var formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Typeface, fontSize, TextBrush, dpi.PixelsPerDip)
            {
                Trimming = TextTrimming.CharacterEllipsis,
                MaxTextWidth = bitmapSource.Width - point.X,
                TextAlignment = TextAlignment.Left,
                MaxLineCount = 1
            };
            dc.DrawText(formattedText, point);
        }

        // The result keeps the input pixel size but is always Pbgra32. The two layers are rendered
        // in order so the text lies above the image.
        var bitmap = new RenderTargetBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiX, PixelFormats.Pbgra32);
        bitmap.Render(baseVisual);
        bitmap.Render(visual);
        return bitmap;
    }

    private static DropShadowEffect CreateDropShadowEffect()
    {
        DropShadowEffect itemDropShadowEffect = new()
        {
            BlurRadius = 1,
            Color = Colors.Black,
            ShadowDepth = 2,
            RenderingBias = RenderingBias.Quality
        };
        // Frozen so it cannot be modified after creation; a new effect is built for each DrawText
        // call.
        itemDropShadowEffect.Freeze();
        return itemDropShadowEffect;
    }
}
