/*
 * Acts as a Thumb that drags a whole MyShape. At drag start it records each geometry point's
 * offset from the cursor and sets the rule's AspectRatio to null. Each delta places the non-middle
 * points at cursor plus offset, shifted back inside the host's actual size. Drag completion
 * restores the saved AspectRatio. DragDelta reads the offset table that DragStarted fills, so the
 * start must come first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RendaTra.Shapes;

namespace RendaTra;

public class MovableMyShapeObject : Thumb
{
    private FrameworkElement _contentControl;
    private Dictionary<PointD, Vector> _pointsOffset;
    /// <summary>
    /// Holds the rule's AspectRatio while it is null during a drag. DragCompleted puts it back.
    /// </summary>
    private float? _aspectRatioCache;

    public MovableMyShapeObject()
    {
        DragStarted += MovableObject_DragStarted;
        DragDelta += MovableObject_DragDelta;
        DragCompleted += MovableObject_DragCompleted;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property != TagProperty && e.Property != DataContextProperty)
            return;
        _contentControl = Tag as FrameworkElement;
    }

    private void MovableObject_DragStarted(object sender, DragStartedEventArgs e)
    {
        if (DataContext is not MyShape shape)
            return;

        // The cursor is measured relative to the parent Canvas, the same space DragDelta uses.
        var cursorPosition = Mouse.GetPosition((Canvas)Parent);
        _aspectRatioCache = shape.Shape.AspectRatio;
        shape.Shape.AspectRatio = null;
        _pointsOffset = shape.GeometryPoints
            .ToDictionary(x => x, x => (Point)x - cursorPosition);
    }

    private void MovableObject_DragDelta(object sender, DragDeltaEventArgs e)
    {
        if (DataContext is not MyShape shape)
            return;

        var newCursorPosition = (Vector)Mouse.GetPosition((Canvas)Parent);

        var maxX = _pointsOffset.Max(x => x.Value.X + newCursorPosition.X);
        var minX = _pointsOffset.Min(x => x.Value.X + newCursorPosition.X);

        var maxY = _pointsOffset.Max(x => x.Value.Y + newCursorPosition.Y);
        var minY = _pointsOffset.Min(x => x.Value.Y + newCursorPosition.Y);
        var difference = new Vector();

        // Horizontal correction applies only when the shape's bounds fit the host width after
        // rounding to 3 decimals. Example: in a host 100 wide, points that would span 90 to 110
        // get difference.X = -10 and land at 80 to 100.
        if (Math.Round(shape.Bounds.Width, 3) <= Math.Round(_contentControl.ActualWidth, 3))
        {
            if (maxX >= _contentControl.ActualWidth)
                difference.X = _contentControl.ActualWidth - maxX;
            else if (minX <= 0)
                difference.X = -minX;
        }

        // The vertical check uses the extent of the points rather than the shape bounds.
        if (maxY - minY <= _contentControl.ActualHeight)
        {
            if (maxY >= _contentControl.ActualHeight)
                difference.Y = _contentControl.ActualHeight - maxY;
            else if (minY <= 0)
                difference.Y = -minY;
        }
        foreach (var offset in _pointsOffset)
        {
            // Middle points are not moved here.
            if (offset.Key.IsMiddle == false)
            {
                offset.Key.X = offset.Value.X + newCursorPosition.X + difference.X;
                offset.Key.Y = offset.Value.Y + newCursorPosition.Y + difference.Y;
            }
        }
    }

    private void MovableObject_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        if (DataContext is not MyShape shape) 
            return;
        shape.Shape.AspectRatio = _aspectRatioCache;
    }
}
