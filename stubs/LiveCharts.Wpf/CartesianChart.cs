// Stand-in for LiveCharts.Wpf (not served here): a chart that draws its series' points as columns
// (side by side, or stacked for stacked series) and lines, with the labels under the slots.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LiveCharts.Wpf;

public class CartesianChart : FrameworkElement
{
    public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
        nameof(Series), typeof(SeriesCollection), typeof(CartesianChart),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSeriesChanged));

    public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register(
        nameof(Labels), typeof(IList<string>), typeof(CartesianChart),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public SeriesCollection Series
    {
        get => (SeriesCollection)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }

    public IList<string> Labels
    {
        get => (IList<string>)GetValue(LabelsProperty);
        set => SetValue(LabelsProperty, value);
    }

    private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var chart = (CartesianChart)d;
        if (e.OldValue is INotifyCollectionChanged old) old.CollectionChanged -= chart.OnChanged;
        if (e.NewValue is INotifyCollectionChanged added) added.CollectionChanged += chart.OnChanged;
    }

    private void OnChanged(object sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

    protected override void OnRender(DrawingContext dc)
    {
        var series = Series?.OfType<Series>().Where(s => s.Values != null).ToList();
        if (series == null || series.Count == 0 || ActualWidth <= 0 || ActualHeight <= 20) return;

        var columns = series.Where(s => s is ColumnSeries).ToList();
        var stacked = series.OfType<StackedColumnSeries>().ToList();
        var lines = series.OfType<LineSeries>().ToList();
        var points = series.ToDictionary(s => s, s => s.Values.GetPoints());
        var slots = points.Values.Select(p => p.Count == 0 ? 0 : (int)p.Max(x => x.X) + 1).DefaultIfEmpty(0).Max();
        if (slots == 0) return;

        double StackTop(int slot) => stacked.Sum(s => points[s].Where(p => (int)p.X == slot).Sum(p => p.Y));
        var maxY = new[]
        {
            series.Except(stacked).SelectMany(s => points[s]).Select(p => p.Y).DefaultIfEmpty(0).Max(),
            Enumerable.Range(0, slots).Select(StackTop).DefaultIfEmpty(0).Max()
        }.Max();
        if (maxY <= 0) maxY = 1;

        var plotHeight = ActualHeight - 16;
        var slotWidth = ActualWidth / slots;
        double Y(double value) => plotHeight - value / maxY * plotHeight;

        for (var slot = 0; slot < slots; slot++)
        {
            var left = slot * slotWidth;
            var groups = columns.Count + (stacked.Count > 0 ? 1 : 0);
            var width = groups == 0 ? 0 : slotWidth * 0.8 / groups;
            var x = left + slotWidth * 0.1;
            foreach (var s in columns)
            {
                foreach (var p in points[s].Where(p => (int)p.X == slot))
                    dc.DrawRectangle(s.Fill ?? Brushes.SteelBlue, null, new Rect(x, Y(p.Y), width, plotHeight - Y(p.Y)));
                x += width;
            }

            var bottom = 0d;
            foreach (var s in stacked)
            {
                foreach (var p in points[s].Where(p => (int)p.X == slot))
                {
                    dc.DrawRectangle(s.Fill ?? Brushes.SteelBlue, null, new Rect(x, Y(bottom + p.Y), width, Y(bottom) - Y(bottom + p.Y)));
                    bottom += p.Y;
                }
            }

            if (Labels != null && slot < Labels.Count)
            {
                var text = new FormattedText(Labels[slot], CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 10, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                dc.DrawText(text, new Point(left + (slotWidth - text.Width) / 2, plotHeight + 2));
            }
        }

        foreach (var s in lines)
        {
            var pen = new Pen(s.Stroke ?? Brushes.RoyalBlue, 2);
            var linePoints = points[s].Select(p => new Point((p.X + 0.5) * slotWidth, Y(p.Y))).ToList();
            for (var i = 1; i < linePoints.Count; i++)
                dc.DrawLine(pen, linePoints[i - 1], linePoints[i]);
        }
    }
}
