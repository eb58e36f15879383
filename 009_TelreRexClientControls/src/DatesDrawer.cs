/*
 * Draws the time labels of a timeline strip from a TicksCollection. OnRender picks date and time
 * formats from the collection's flags. It measures one time label to estimate how many fit across
 * ActualWidth, keeping the count between 1 and 10, and asks Ticks.GetTicks for that many candidate
 * times. Each candidate is placed in proportion to its offset within the range, and any label that
 * would cross either edge or overlap a label already drawn is skipped. Midnight values show the
 * date above the time on two centered lines, and every property is registered with AffectsRender,
 * so changing one redraws the strip.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelreRex.Client.Controls;

/// <summary>
///  Отрисовка сетки с датами на таймлайне
/// </summary>
public class DatesDrawer : ContentControl
{
    #region Dependency properties

    /// <summary>
    /// Source of the range, the format flags and the candidate times; when it is null OnRender
    /// draws nothing.
    /// </summary>
    public static readonly DependencyProperty TicksProperty
        = DependencyProperty.Register(nameof(Ticks), typeof(TicksCollection), typeof(DatesDrawer),
            new FrameworkPropertyMetadata(default(TicksCollection), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty TypefaceProperty
        = DependencyProperty.Register(nameof(Typeface), typeof(Typeface), typeof(DatesDrawer),
            new FrameworkPropertyMetadata(new Typeface("Verdana"), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty LabelsFontSizeProperty
        = DependencyProperty.Register(nameof(LabelsFontSize), typeof(double), typeof(DatesDrawer),
            new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Used as MaxTextWidth for every label, so text wider than this wraps, up to two lines.
    /// </summary>
    public static readonly DependencyProperty OverlappingProperty
        = DependencyProperty.Register(nameof(Overlapping), typeof(double), typeof(DatesDrawer),
            new FrameworkPropertyMetadata(60.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty TextBrushProperty
        = DependencyProperty.Register(nameof(TextBrush), typeof(Brush), typeof(DatesDrawer),
            new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender));

    public TicksCollection? Ticks
    {
        get => (TicksCollection?)GetValue(TicksProperty);
        set => SetValue(TicksProperty, value);
    }

    public Typeface Typeface
    {
        get => (Typeface)GetValue(TypefaceProperty);
        set => SetValue(TypefaceProperty, value);
    }

    public double LabelsFontSize
    {
        get => (double)GetValue(LabelsFontSizeProperty);
        set => SetValue(LabelsFontSizeProperty, value);
    }

    public double Overlapping
    {
        get => (double)GetValue(OverlappingProperty);
        set => SetValue(OverlappingProperty, value);
    }

    public Brush? TextBrush
    {
        get => (Brush?)GetValue(TextBrushProperty);
        set => SetValue(TextBrushProperty, value);
    }

    #endregion

    private const string LongDatePattern  = "dd.MM.yyyy";
    private const string ShortDatePattern = "dd.MM.yyyy";
    private const string LongTimePattern  = "HH:mm:ss";
    private const string ShortTimePattern = "HH:mm";

    /// <summary>
    /// A Height set on the element after construction, for example from XAML, replaces this local
    /// value.
    /// </summary>
    public DatesDrawer()
    {
        Height = 25;
    }

    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);

        if (Ticks is null)
        {
            return;
        }

        string fullDatePattern = Ticks.LongDatePatternDesired ? LongDatePattern : ShortDatePattern;
        string fullTimePattern = Ticks.LongTimePatternDesired ? LongTimePattern : ShortTimePattern;
        // The CRLF puts the date on the first line and the time on the second; MaxLineCount 2 in
        // the text builders keeps both lines.
        string combiPattern = $"{fullDatePattern}\r\n{fullTimePattern}";

        DateTime from = Ticks.Range.Item1;
        // Duration makes the span positive whatever the order of the range ends. For an empty
        // range GetTicks returns no values, so the division by this value below is never reached.
        double intervalMs = Ticks.Range.Item2.Subtract(Ticks.Range.Item1).Duration().TotalMilliseconds;

        double textWidth = GetTextWidth(fullTimePattern);
        // Each label is given its measured width plus 10 px of padding. For example, ActualWidth
        // 500 and textWidth 30 give 500 / 40 = 12, which is clamped to 10; a width of 100 gives 2.
        var numberOfLables = (int)(ActualWidth / (textWidth + 10));
        numberOfLables = Math.Max(Math.Min(10, numberOfLables), 1);

        IReadOnlyList<DateTime> values = Ticks.GetTicks(numberOfLables);

        var rects = new List<Rect>(values.Count);
        foreach (DateTime candidate in values)
        {
            // Only exact midnights carry the date, so a day boundary is marked without repeating
            // the date on every label.
            string pattern = IsMidnight(candidate) ? combiPattern : fullTimePattern;
            FormattedText text = GetText(candidate, pattern);
            // Midnight text is rebuilt centered so the shorter time line sits under the middle of
            // the date line.
            if (pattern == combiPattern)
            {
                text = GetCenterText(candidate, pattern);
            }

            // Half the label width plus the 10 px padding, so the label is centered on the tick
            // position.
            double textHalfWidth = (text.Width + 10) / 2;

            TimeSpan diffWithFrom = candidate - from;
            // Fraction of the range elapsed at the candidate. For example, with a range of
            // 10:00–11:00, a candidate at 10:15 gives 0.25, and with a width of 400 left is 100.
            double timelineIntervalPart = diffWithFrom.TotalMilliseconds / intervalMs;
            double left = ActualWidth * timelineIntervalPart;
            double leftBound = left - textHalfWidth;
            // A label touching or crossing the left edge is dropped rather than shifted.
            if (leftBound <= 0)
            {
                continue;
            }

            double rightBound = left + textHalfWidth;
            if (rightBound >= ActualWidth)
            {
                continue;
            }

            // Only the horizontal extent matters for overlap, so the rectangle is given a nominal
            // height of 1.
            var newRect = new Rect(new Point(leftBound, 0.0), new Point(rightBound, 1.0));

            // GetTicks returns coarser-aligned times first, so when labels collide the more
            // significant tick is the one kept.
            if (!rects.Any(r => newRect.IntersectsWith(r)))
            {
                // The 5 px offset takes half of the padding included in textHalfWidth.
                dc.DrawText(text, new Point(leftBound + 5, 0));
                rects.Add(newRect);
            }
        }
    }

    /// <summary>
    /// Formats the current time with the pattern and uses its width as the estimate for every
    /// label.
    /// </summary>
    private double GetTextWidth(string pattern)
    {
        FormattedText text = GetText(DateTime.Now, pattern);
        return text.Width;
    }

    private static bool IsMidnight(DateTime value)
    {
        return value.TimeOfDay == TimeSpan.Zero;
    }

    /// <summary>
    /// Builds a left-aligned label in the invariant culture, using this visual's DPI and the
    /// control's font, size and brush, wrapped at Overlapping into at most two lines.
    /// </summary>
    private FormattedText GetText(DateTime dt, string combiPattern)
    {
        DpiScale dpi = VisualTreeHelper.GetDpi(this);

        var ft = new FormattedText(dt.ToString(combiPattern),
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            Typeface,
            LabelsFontSize,
            TextBrush,
            dpi.PixelsPerDip)
        {
#pragma warning disable WPF0003
            LineHeight     = 0,
            TextAlignment  = TextAlignment.Left,
            MaxTextWidth   = Overlapping,
            MaxLineCount   = 2
#pragma warning restore WPF0003
        };

        return ft;
    }

    /// <summary>
    /// Same as GetText but centered; used only for the two-line midnight labels.
    /// </summary>
    private FormattedText GetCenterText(DateTime dt, string pattern)
    {
        DpiScale dpi = VisualTreeHelper.GetDpi(this);

        var ft = new FormattedText(dt.ToString(pattern),
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            Typeface,
            LabelsFontSize,
            TextBrush,
            dpi.PixelsPerDip)
        {
#pragma warning disable WPF0003
            LineHeight    = 0,
            TextAlignment = TextAlignment.Center,
            MaxTextWidth  = Overlapping,
            MaxLineCount  = 2
#pragma warning restore WPF0003
        };

        return ft;
    }
}
