/*
 * Serves as a draggable handle for one point, where DataContext is the point and Tag is the
 * hosting figure control. When either value changes, it finds the shape that owns the point among
 * the host's objects. It takes that shape's color as a frozen border brush and, for a
 * ConstructorFigure host, the shape's delete-point command. Dragging adds the drag change to the
 * point's coordinates and clamps them to the host's actual size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ConfigGUI.Resources.Controls;
using RendaTra.Shapes;

namespace RendaTra;

public class CircleThumb : Thumb
{
    /// <summary>
    /// Set from Tag in OnPropertyChanged. OnDragDelta uses its actual width and height as the upper
    /// clamp limits.
    /// </summary>
    private FrameworkElement _contentControl;

    public static readonly DependencyProperty DeletePointCommandProperty = DependencyProperty
        .Register(nameof(DeletePointCommand), typeof(ICommand), typeof(CircleThumb));

    public ICommand DeletePointCommand
    {
        get => (ICommand)GetValue(DeletePointCommandProperty);
        set => SetValue(DeletePointCommandProperty, value);
    }

    public CircleThumb()
    {
        DragDelta += OnDragDelta;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // The lookup needs both Tag and DataContext, so it reruns when either changes. Until both
        // are set, no shape is found.
        if (e.Property == TagProperty || e.Property == DataContextProperty)
        {
            _contentControl = Tag as FrameworkElement;
            if (_contentControl is ConstructorFigure c)
            {
                var shape = c.AllObjects.OfType<MyShape>()
                    .FirstOrDefault(s => s.GeometryPoints.Contains(DataContext));
                if (shape != null)
                {
                    BorderBrush = new SolidColorBrush(shape.Color);
                    BorderBrush.Freeze();

                    DeletePointCommand = shape.DeletePointCommand;
                }
                else
                    DeletePointCommand = null;
            }
            else if (_contentControl is FaceEllipse ellipse)
            {
                var shape = ellipse.AllObjects.OfType<MyEllipse>()
                    .FirstOrDefault(s => s.Points.Contains(DataContext));
                if (shape != null)
                {
                    BorderBrush = new SolidColorBrush(shape.Color);
                    BorderBrush.Freeze();
                }
                
                // A FaceEllipse host never supplies a delete command, even when the owning ellipse
                // is found.
                DeletePointCommand = null;
            }
        }
    }

    private void OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        var dx = e.HorizontalChange;
        var dy = e.VerticalChange;

        if (DataContext is PointD geometryPoint)
        {
            var x = geometryPoint.X + dx;
            // Example: X at 95 with a change of +10 in a host 100 wide gives 105, which is clamped
            // to 100. A result below zero becomes 0.
            x = Math.Max(0, Math.Min(x, _contentControl.ActualWidth));
            var y = geometryPoint.Y + dy;
            y = Math.Max(0, Math.Min(y, _contentControl.ActualHeight));
            geometryPoint.X = x;
            geometryPoint.Y = y;
        }
    }
}
