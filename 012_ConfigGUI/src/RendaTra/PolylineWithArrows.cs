using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RendaTra.Shapes;

/// <summary>
/// The line of a MyShape, drawn through its GeometryPoints and redrawn as they move. An arrowhead at
/// the last point shows the line's direction.
/// </summary>
public class PolylineWithArrows : Shape
{
    private const double ArrowLength = 10;

    public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
        nameof(Points), typeof(ObservableCollection<PointD>), typeof(PolylineWithArrows),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, OnPointsChanged));

    public ObservableCollection<PointD> Points
    {
        get => (ObservableCollection<PointD>)GetValue(PointsProperty);
        set => SetValue(PointsProperty, value);
    }

    protected virtual bool IsClosed => false;

    protected override Geometry DefiningGeometry
    {
        get
        {
            var points = Points?.Select(p => (Point)p).ToList() ?? [];
            var geometry = new StreamGeometry();
            if (points.Count < 2)
                return geometry;

            using (var context = geometry.Open())
            {
                context.BeginFigure(points[0], IsClosed, IsClosed);
                context.PolyLineTo(points.Skip(1).ToList(), true, true);
                if (!IsClosed)
                    DrawArrowHead(context, points[^2], points[^1]);
            }

            geometry.Freeze();
            return geometry;
        }
    }

    private static void DrawArrowHead(StreamGeometryContext context, Point from, Point to)
    {
        var direction = to - from;
        if (direction.Length < double.Epsilon)
            return;
        direction.Normalize();
        var back = to - direction * ArrowLength;
        var side = new Vector(-direction.Y, direction.X) * (ArrowLength / 2);
        context.BeginFigure(back + side, false, false);
        context.LineTo(to, true, true);
        context.LineTo(back - side, true, true);
    }

    private static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var shape = (PolylineWithArrows)d;
        if (e.OldValue is ObservableCollection<PointD> oldPoints)
        {
            oldPoints.CollectionChanged -= shape.OnCollectionChanged;
            foreach (var point in oldPoints)
                point.PropertyChanged -= shape.OnPointChanged;
        }

        if (e.NewValue is ObservableCollection<PointD> newPoints)
        {
            newPoints.CollectionChanged += shape.OnCollectionChanged;
            foreach (var point in newPoints)
                point.PropertyChanged += shape.OnPointChanged;
        }
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (PointD point in e.OldItems ?? Array.Empty<PointD>())
            point.PropertyChanged -= OnPointChanged;
        foreach (PointD point in e.NewItems ?? Array.Empty<PointD>())
            point.PropertyChanged += OnPointChanged;
        Redraw();
    }

    private void OnPointChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(PointD.X) or nameof(PointD.Y))
            Redraw();
    }

    private void Redraw()
    {
        InvalidateMeasure();
        InvalidateVisual();
    }
}
