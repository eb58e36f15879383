/*
 * Keeps AllObjects, a flat list of MyShape wrappers and their geometry points, built from the
 * bound Shapes rules. Collection-changed handlers on the rule list and on each shape's point list
 * keep it in step. Shapes are created only once the control has a nonzero actual size. Size
 * changes resize existing shapes and create any that are missing. A double-click raises an
 * editable shape under the cursor to the top of the Z order, and a right-click on a line selects
 * its nearest segment. UpdateRules writes the edited points back into the rules as fractions of
 * the shape's size.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RendaTra.Shapes;

namespace RendaTra;

public partial class ConstructorFigure
{
    public static readonly DependencyProperty ShapesProperty = DependencyProperty
        .Register(nameof(Shapes), typeof(ObservableCollection<ShapeRule>), typeof(ConstructorFigure));

    public ObservableCollection<ShapeRule> Shapes
    {
        get => (ObservableCollection<ShapeRule>)GetValue(ShapesProperty);
        set => SetValue(ShapesProperty, value);
    }

    /// <summary>
    /// Lower limit for DeleteShape: a shape is removed only while Shapes holds more rules than this
    /// number.
    /// </summary>
    public int MinCountObjects { get; set; }

    /// <summary>
    /// Holds both MyShape and PointD items. AddShapeRules adds each shape followed by its points,
    /// and GeometryPointsOnCollectionChanged adds later points.
    /// </summary>
    internal ObservableCollection<object> AllObjects { get; } = new();

    public ICollectionView AllObjectsView { get; }

    public static readonly DependencyProperty IsEnablePointTooltipProperty = DependencyProperty.Register(
        nameof(IsEnablePointTooltip), typeof(bool), typeof(ConstructorFigure), new(default(bool)));

    public bool IsEnablePointTooltip
    {
        get => (bool)GetValue(IsEnablePointTooltipProperty);
        set => SetValue(IsEnablePointTooltipProperty, value);
    }

    public ConstructorFigure()
    {
        // The sort places MyShape items before PointD items and polygons before other shapes. Items
        // of the same rank compare equal.
        AllObjectsView = CollectionViewSource.GetDefaultView(AllObjects);
        ((ListCollectionView)AllObjectsView).CustomSort = new MyComparer();

        // AllObjectsView and its sort are assigned before InitializeComponent, so they already
        // exist when the markup is loaded.
        InitializeComponent();

        MouseDoubleClick += OnMouseDoubleClick;
    }

    /// <summary>
    /// Among editable shapes whose bounds strictly contain the click, picks the one with the lowest
    /// ZIndex; on a tie the later one in the list wins. The chosen shape then gets one more than
    /// the highest ZIndex of all editable shapes. Example: editable shapes at Z 2 and 5 both under
    /// the cursor, so the Z 2 shape is picked and becomes 6. lastIndex starts at 1000, so a shape
    /// with a ZIndex above 1000 is never picked.
    /// </summary>
    private void OnMouseDoubleClick(object? sender, MouseButtonEventArgs e)
    {
        var clickPosition = e.MouseDevice.GetPosition(e.MouseDevice.Target);
        if (sender is ConstructorFigure constructor)
        {
            var x = clickPosition.X;
            var y = clickPosition.Y;
            var objects = constructor.AllObjects.Where(x => x is MyShape).ToList();
            var lastIndex = 1000;
            var maxIndex = 0;
            MyShape? foundShape = null;
            foreach (var allObject in objects)
            {
                var shape = (MyShape)allObject;
                // если фигура не редактируемая, то переходим к следующей
                if (!shape.Shape.IsEditable)
                    continue;

                // определяем максимальный индекс
                if (shape.ZIndex >= maxIndex)
                    maxIndex = shape.ZIndex;
                
                // если курсор у фигуры
                if (shape.Bounds.Right > x && shape.Bounds.Left < x &&
                    shape.Bounds.Top < y && shape.Bounds.Bottom > y)
                {
                    if (shape.ZIndex <= lastIndex)
                    {
                        lastIndex = shape.ZIndex;
                        foundShape = shape;
                    }
                }
            }

            if (foundShape != null)
            {
                foundShape.ZIndex = maxIndex + 1;
            }
        }
    }

    /// <summary>
    /// Handles a shape's DeleteMeEvent. Removing the rule from Shapes raises
    /// Shapes_CollectionChanged, which drops the shape and its points from AllObjects. When
    /// Shapes.Count is at or below MinCountObjects, nothing happens.
    /// </summary>
    private void DeleteShape(object? sender, EventArgs e)
    {
        MyShape? s = sender as MyShape;
        if (s != null)
        {
            var shape = AllObjects.OfType<MyShape>().Single(p => p.Equals(s)).Shape;
            if (Shapes.Count > MinCountObjects)
            {
                Shapes.Remove(shape);
                shape.OnDeleted();
            }
        }
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property == ShapesProperty)
        {
            // For each rule of the previous collection, finds its MyShape in AllObjects to strip
            // middle points and detach the point handlers. This happens before AllObjects is
            // cleared below.
            if (e.OldValue is ObservableCollection<ShapeRule> old)
            {
                old.CollectionChanged -= Shapes_CollectionChanged;
                foreach (var shape in old)
                {
                    if (shape.HasMiddlePoints)
                        AllObjects.OfType<MyShape>().First(p => p.Shape == shape).RemoveMiddlePoints();
                    AllObjects.OfType<MyShape>().First(p => p.Shape == shape).GeometryPoints.CollectionChanged -=
                        GeometryPointsOnCollectionChanged;
                    AllObjects.OfType<MyShape>().First(p => p.Shape == shape).PointsChanged -= OnPointsChanged;
                }
            }

            if (e.NewValue is ObservableCollection<ShapeRule> newValue)
            {
                // Cleared before rebuilding, so no shape from the previous collection remains.
                AllObjects.Clear();
                newValue.CollectionChanged += Shapes_CollectionChanged;
                AddShapeRules(newValue);
            }
        }
        else if (e.Property == ActualWidthProperty)
        {
            foreach (var s in AllObjects.OfType<MyShape>())
            {
                s.Width = ActualWidth;
            }
        }
        else if (e.Property == ActualHeightProperty)
        {
            foreach (var s in AllObjects.OfType<MyShape>())
            {
                s.Height = ActualHeight;
            }
        }

        // The ToList snapshot is taken before AddShapeRules starts adding to AllObjects, so the
        // query is not re-run against a list that is changing.
        if ((e.Property == ActualWidthProperty || e.Property == ActualHeightProperty) && Shapes != null)
            AddShapeRules(Shapes.Where(r => !AllObjects.OfType<MyShape>().Any(p => p.Shape == r)).ToList());
    }

    /// <summary>
    /// A rule is skipped while either actual size is zero. The size handlers above resize existing
    /// shapes and add the rules that were skipped.
    /// </summary>
    private void AddShapeRules(IEnumerable<ShapeRule> newValue)
    {
        foreach (var shape in newValue.Where(x => x != null))
        {
            if (ActualWidth == 0 || ActualHeight == 0)
                continue;
            
            var newShape = new MyShape(shape, ActualWidth, ActualHeight);
            newShape.DeleteMeEvent += DeleteShape;
            newShape.PointsChanged += OnPointsChanged;
            newShape.GeometryPoints.CollectionChanged += GeometryPointsOnCollectionChanged;
            // The shape goes in before its points, and each point copies the shape's ZIndex as it
            // is at creation.
            AllObjects.Add(newShape);
            foreach (var i in newShape.GeometryPoints)
            {
                i.ZIndex = newShape.ZIndex;
                AllObjects.Add(i);
            }

            // The background image values are copied from the rule once, when the shape is
            // created.
            newShape.BackgroundImageSource = shape.BackgroundImageSource;
            newShape.BackgroundImageOpacity = shape.BackgroundImageOpacity;
        }
    }

    /// <summary>
    /// Raised when a shape swaps its GeometryPoints collection. The handler moves from the old
    /// collection to the new one, so later point adds and removals still reach AllObjects.
    /// </summary>
    private void OnPointsChanged(object? sender, ObservableCollection<PointD> oldCollection)
    {
        oldCollection.CollectionChanged -= GeometryPointsOnCollectionChanged;
        if (sender is MyShape shape)
            shape.GeometryPoints.CollectionChanged += GeometryPointsOnCollectionChanged;
    }

    private void Shapes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                AddShapeRules(e.NewItems!.Cast<ShapeRule>());
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (ShapeRule shape in e.OldItems)
                {
                    // Walks backwards so that RemoveAt does not shift indexes still to be visited.
                    // The shape's points are then removed by value.
                    for (var i = AllObjects.Count - 1; i >= 0; i--)
                    {
                        if (AllObjects[i] is MyShape myShape && myShape.Shape == shape)
                        {
                            myShape.GeometryPoints.CollectionChanged -= GeometryPointsOnCollectionChanged;
                            myShape.DeleteMeEvent -= DeleteShape;
                            myShape.PointsChanged -= OnPointsChanged;
                            AllObjects.RemoveAt(i);
                            foreach (var point in myShape.GeometryPoints)
                            {
                                AllObjects.Remove(point);
                            }
                        }
                    }
                }
                break;
            // Reset clears AllObjects.
            case NotifyCollectionChangedAction.Reset:
                // Handlers are detached from every shape before the clear, so the dropped shapes
                // no longer call back into this control.
                foreach (var myShape in AllObjects.OfType<MyShape>().ToList())
                {
                    myShape.GeometryPoints.CollectionChanged -= GeometryPointsOnCollectionChanged;
                    myShape.DeleteMeEvent -= DeleteShape;
                    myShape.PointsChanged -= OnPointsChanged;
                }
                AllObjects.Clear();
                break;
            default:
                // Replace and Move on the rule collection throw.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Mirrors one shape's point adds and removals into AllObjects. Points added here do not take
    /// the shape's ZIndex, unlike in AddShapeRules. Every other action throws.
    /// </summary>
    private void GeometryPointsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var item in e.NewItems!)
                {
                    AllObjects.Add(item);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (var item in e.OldItems!)
                {
                    AllObjects.Remove(item);
                }
                break;
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void Polyline_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The position is taken relative to the element named All, the same space as the shape
        // points.
        var clickPosition = Mouse.GetPosition(All);
        if (sender is PolylineWithArrows polyline)
            SelectLine(clickPosition, polyline.Points);
        else if (sender is PolygonWithArrows polygon)
            SelectLine(clickPosition, polygon.Points);
    }

    /// <summary>
    /// Compares the click's distance to the midpoint of each consecutive pair of points. The owning
    /// shape's SelectedLine becomes the first point of the nearest pair, and a tie goes to the
    /// later pair. Example: points (0,0), (10,0), (10,10) and a click at (9,6) give midpoint
    /// distances of about 7.21 and 1.41, so SelectedLine is (10,0). With fewer than two points
    /// nothing is selected.
    /// </summary>
    private void SelectLine(Point clickPosition, ObservableCollection<PointD> points)
    {
        var x = clickPosition.X;
        var y = clickPosition.Y;

        double? minDistance = default;
        for (var i = 0; i < points.Count - 1; i++)
        {
            var p1 = points[i];
            var p2 = points[i + 1];

            var pm = new PointD((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, true);
            var distance = Math.Sqrt(Math.Pow(pm.X - x, 2) + Math.Pow(pm.Y - y, 2));
            minDistance ??= distance;

            if (distance <= minDistance)
            {
                minDistance = distance;
                var shape = AllObjects.OfType<MyShape>().FirstOrDefault(p => p.GeometryPoints == points);
                if (shape != null)
                    shape.SelectedLine = p1;
            }
        }
    }

    /// <summary>
    /// Example: a point at (50,20) in a shape 200 wide and 100 high is stored as (0.25,0.2). Middle
    /// points are left out, and a rule with no shape or a zero-size shape keeps its old Points.
    /// </summary>
    public void UpdateRules()
    {
        if (Shapes == null)
            return;
            
        foreach (var shape in Shapes)
        {
            var intPoints = AllObjects.OfType<MyShape>().SingleOrDefault(s => s.Shape == shape);
            if (intPoints == null || intPoints.Width == 0 || intPoints.Height == 0)
                continue;

            shape.Points = intPoints.GeometryPoints
                .Where(x => !x.IsMiddle)
                .Select(p => new Point(p.X / intPoints.Width, p.Y / intPoints.Height))
                .ToArray();
        }
    }


    class MyComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            // Two PointD items compare equal. A PointD y with a non-point x gives -1, so x sorts
            // first.
            if (y is PointD)
                return x is PointD ? 0 : -1;

            if (x is PointD)
                return 1;

            if (x is MyShape x1 && y is MyShape y1)
            {
                if (x1.Shape.IsPolygon && !y1.Shape.IsPolygon)
                    return -1;

                if (!x1.Shape.IsPolygon && y1.Shape.IsPolygon)
                    return 1;
            }

            return 0;
        }
    }
}
