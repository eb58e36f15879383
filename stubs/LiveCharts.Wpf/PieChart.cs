// Stand-in for LiveCharts.Wpf (not served here): a chart that draws each series' total as a slice
// of a circle, in its fill.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LiveCharts.Wpf;

public class PieChart : FrameworkElement
{
    public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
        nameof(Series), typeof(SeriesCollection), typeof(PieChart),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSeriesChanged));

    public SeriesCollection Series
    {
        get => (SeriesCollection)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }

    private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var chart = (PieChart)d;
        if (e.OldValue is INotifyCollectionChanged old) old.CollectionChanged -= chart.OnChanged;
        if (e.NewValue is INotifyCollectionChanged added) added.CollectionChanged += chart.OnChanged;
    }

    private void OnChanged(object sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

    protected override void OnRender(DrawingContext dc)
    {
        var slices = Series?.OfType<Series>().Where(s => s.Values != null)
            .Select(s => (s.Fill, Value: s.Values.GetPoints().Sum(p => p.Y))).Where(x => x.Value > 0).ToList();
        var total = slices?.Sum(x => x.Value) ?? 0;
        if (total <= 0) return;

        var radius = Math.Min(ActualWidth, ActualHeight) / 2;
        var center = new Point(ActualWidth / 2, ActualHeight / 2);
        Point At(double angle) => new(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
        var start = 0d;
        foreach (var (fill, value) in slices)
        {
            var sweep = value / total * 2 * Math.PI;
            if (sweep >= 2 * Math.PI - 1e-9)
            {
                dc.DrawEllipse(fill ?? Brushes.SteelBlue, null, center, radius, radius);
                return;
            }

            var figure = new PathFigure { StartPoint = center, IsClosed = true };
            figure.Segments.Add(new LineSegment(At(start), false));
            figure.Segments.Add(new ArcSegment(At(start + sweep), new Size(radius, radius), 0, sweep > Math.PI, SweepDirection.Clockwise, false));
            dc.DrawGeometry(fill ?? Brushes.SteelBlue, null, new PathGeometry(new[] { figure }));
            start += sweep;
        }
    }
}
