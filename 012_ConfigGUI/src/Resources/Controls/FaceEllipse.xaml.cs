using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using RendaTra;

namespace ConfigGUI.Resources.Controls;

/// <summary>
/// The face size editor over the frame: each rule of Shapes is a face ellipse (MyEllipse) with two
/// handles, its centre and the top of its vertical radius; the horizontal radius is three quarters
/// of the vertical one. UpdateRules writes the handles back into the rules as fractions of the
/// frame.
/// </summary>
public partial class FaceEllipse
{
    public static readonly DependencyProperty ShapesProperty = DependencyProperty
        .Register(nameof(Shapes), typeof(ObservableCollection<ShapeRule>), typeof(FaceEllipse));

    public FaceEllipse()
    {
        InitializeComponent();
    }

    public ObservableCollection<ShapeRule> Shapes
    {
        get => (ObservableCollection<ShapeRule>)GetValue(ShapesProperty);
        set => SetValue(ShapesProperty, value);
    }

    /// <summary>
    /// The ellipses and their handles, as the editor draws them.
    /// </summary>
    public ObservableCollection<object> AllObjects { get; } = [];

    public void UpdateRules()
    {
        foreach (var ellipse in AllObjects.OfType<MyEllipse>())
        {
            if (ellipse.Width == 0 || ellipse.Height == 0)
                continue;
            ellipse.Shape.Points = ellipse.Points
                .Select(p => new Point(p.X / ellipse.Width, p.Y / ellipse.Height))
                .ToArray();
        }
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property == ShapesProperty)
        {
            if (e.OldValue is ObservableCollection<ShapeRule> old)
                old.CollectionChanged -= Shapes_CollectionChanged;
            if (e.NewValue is ObservableCollection<ShapeRule> shapes)
                shapes.CollectionChanged += Shapes_CollectionChanged;
            Rebuild();
        }
        else if (e.Property == ActualWidthProperty || e.Property == ActualHeightProperty)
        {
            if (!AllObjects.OfType<MyEllipse>().Any())
            {
                Rebuild();
                return;
            }

            foreach (var ellipse in AllObjects.OfType<MyEllipse>())
            {
                ellipse.Width = ActualWidth;
                ellipse.Height = ActualHeight;
            }

            InvalidateVisual();
        }
    }

    private void Shapes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    /// <summary>
    /// A rule waits until the control has a size, since its points are placed in the control's
    /// units.
    /// </summary>
    private void Rebuild()
    {
        foreach (var point in AllObjects.OfType<PointD>())
            point.PropertyChanged -= Point_PropertyChanged;
        AllObjects.Clear();

        if (Shapes == null || ActualWidth == 0 || ActualHeight == 0)
            return;

        foreach (var rule in Shapes.Where(r => r is { Points.Length: >= 2 }))
        {
            var ellipse = new MyEllipse(rule, ActualWidth, ActualHeight);
            AllObjects.Add(ellipse);
            foreach (var point in ellipse.Points)
            {
                point.PropertyChanged += Point_PropertyChanged;
                AllObjects.Add(point);
            }
        }

        InvalidateVisual();
    }

    private void Point_PropertyChanged(object? sender, PropertyChangedEventArgs e) => InvalidateVisual();

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        foreach (var ellipse in AllObjects.OfType<MyEllipse>())
        {
            var center = (Point)ellipse.Points[0];
            var radiusY = Math.Abs(ellipse.Points[0].Y - ellipse.Points[1].Y);
            var pen = new Pen(new SolidColorBrush(ellipse.Color), 2) { DashStyle = new DashStyle([5, 2], 0) };
            drawingContext.DrawEllipse(null, pen, center, 0.75 * radiusY, radiusY);
        }
    }
}
