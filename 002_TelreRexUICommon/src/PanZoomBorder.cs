/*
 * Turns mouse wheel, left-button drags and touch manipulations over the single child into pan and
 * zoom requests, passed to bindable ICommand properties; nothing is transformed here. Positions
 * and offsets are divided by the child's RenderSize, so commands get fractions of the child's
 * size, and zoom points are measured from its centre. Wheel, press, release and move input is
 * handled only while TurnOn is true, and a middle click toggles TurnOn unless IsAlwaysOn pins it
 * on. A drag goes through PressedCore, then MovedCore on each move, then ReleasedCore on button up
 * or mouse leave, and these share the two nullable drag-position fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelreRex.UICommon;

public class PanZoomBorder : Decorator
{
    #region Dependency Properties

    /// <summary>
    /// When true, a middle click sets TurnOn to true instead of toggling it.
    /// </summary>
    public static readonly DependencyProperty IsAlwaysOnProperty
     = DependencyProperty.Register(nameof(IsAlwaysOn), typeof(bool), typeof(PanZoomBorder),
         new FrameworkPropertyMetadata(false));

    public bool IsAlwaysOn
    {
        get => (bool)GetValue(IsAlwaysOnProperty);
        set => SetValue(IsAlwaysOnProperty, value);
    }

    /// <summary>
    /// Binds two-way by default, so the middle-click toggle in Border_MouseDown writes back to a
    /// bound source; each change runs TurnOnValueChanged.
    /// </summary>
    public static readonly DependencyProperty TurnOnProperty
     = DependencyProperty.Register(nameof(TurnOn), typeof(bool), typeof(PanZoomBorder),
         new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
             TurnOnPropertyChanged));

    private static void TurnOnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var panZoomBorder = (PanZoomBorder)d;
        panZoomBorder.TurnOnValueChanged();
    }

    public bool TurnOn
    {
        get => (bool)GetValue(TurnOnProperty);
        set => SetValue(TurnOnProperty, value);
    }

    /// <summary>
    /// Cursor shown while TurnOn is true; when null, the arrow cursor is used instead.
    /// </summary>
    public static readonly DependencyProperty ZoomCursorProperty
     = DependencyProperty.Register(nameof(ZoomCursor), typeof(Cursor), typeof(PanZoomBorder),
         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public Cursor ZoomCursor
    {
        get => (Cursor)GetValue(ZoomCursorProperty);
        set => SetValue(ZoomCursorProperty, value);
    }

    /// <summary>
    /// ZoomIn and ZoomOut receive the wheel point as a Point relative to the child's centre, in
    /// fractions of its size.
    /// </summary>
    public static readonly DependencyProperty ZoomInProperty
     = DependencyProperty.Register(nameof(ZoomIn), typeof(ICommand), typeof(PanZoomBorder), new PropertyMetadata(null));

    public ICommand ZoomIn
    {
        get => (ICommand)GetValue(ZoomInProperty);
        set => SetValue(ZoomInProperty, value);
    }

    public static readonly DependencyProperty ZoomOutProperty
     = DependencyProperty.Register(nameof(ZoomOut), typeof(ICommand), typeof(PanZoomBorder),
         new PropertyMetadata(null));

    public ICommand ZoomOut
    {
        get => (ICommand)GetValue(ZoomOutProperty);
        set => SetValue(ZoomOutProperty, value);
    }

    public static readonly DependencyProperty ZoomProperty
     = DependencyProperty.Register(nameof(Zoom), typeof(ICommand), typeof(PanZoomBorder), new PropertyMetadata(null));

    public ICommand Zoom
    {
        get => (ICommand)GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }


    /// <summary>
    /// Receives the press point in the child's own coordinates, not scaled to fractions.
    /// </summary>
    public static readonly DependencyProperty StartPanProperty
     = DependencyProperty.Register(nameof(StartPan), typeof(ICommand), typeof(PanZoomBorder),
         new PropertyMetadata(null));

    public ICommand StartPan
    {
        get => (ICommand)GetValue(StartPanProperty);
        set => SetValue(StartPanProperty, value);
    }


    /// <summary>
    /// Called with a null parameter at the end of every drag and on every mouse leave.
    /// </summary>
    public static readonly DependencyProperty StopPanProperty
     = DependencyProperty.Register(nameof(StopPan), typeof(ICommand), typeof(PanZoomBorder),
         new PropertyMetadata(null));

    public ICommand StopPan
    {
        get => (ICommand)GetValue(StopPanProperty);
        set => SetValue(StopPanProperty, value);
    }


    /// <summary>
    /// Receives a Vector of movement as a fraction of the child's size, from both mouse drags and
    /// touch translation.
    /// </summary>
    public static readonly DependencyProperty PanProperty
     = DependencyProperty.Register(nameof(Pan), typeof(ICommand), typeof(PanZoomBorder), new PropertyMetadata(null));

    public ICommand Pan
    {
        get => (ICommand)GetValue(PanProperty);
        set => SetValue(PanProperty, value);
    }

    #endregion Dependency Properties

    public PanZoomBorder()
    {
        Focusable = true;

        // TurnOn still holds its default false here, so touch manipulation stays off until
        // TurnOnValueChanged runs.
        IsManipulationEnabled = TurnOn;
        // Wheel, up and move use the tunneling Preview events, which arrive before the child sees
        // them; MouseDown is the bubbling event.
        PreviewMouseWheel += Border_PreviewMouseWheel;
        MouseDown += Border_MouseDown;
        PreviewMouseUp += Border_PreviewMouseUp;
        PreviewMouseMove += Border_PreviewMouseMove;
        MouseLeave += OnMouseLeave;
        ManipulationDelta += OnManipulationDelta;
        ManipulationStarting += OnManipulationStarting;
    }

    private void OnManipulationStarting(object? sender, ManipulationStartingEventArgs e)
    {
        // Specify the control on which to base coordinates for the manipulation. 
        e.ManipulationContainer = Child;
    }

    private void OnManipulationDelta(object? sender, ManipulationDeltaEventArgs e)
    {
        ScaleManipulation(e);

        PositionManipulation(e);
    }

    private void PositionManipulation(ManipulationDeltaEventArgs e)
    {
        var translateVector = e.DeltaManipulation.Translation;
        // Translation is negated, giving the same old-minus-new sign convention as MovedCore.
        var move            = new Vector(-translateVector.X, -translateVector.Y);
        // Pixels become fractions: a translation of +50 px on a 500 px wide child gives X = -0.1.
        move.X /= Child.RenderSize.Width;
        move.Y /= Child.RenderSize.Height;

        //Move relatively instead to correct the scale errors.
        PanDeltaTo(move);
    }

    private void ScaleManipulation(ManipulationDeltaEventArgs e)
    {
        // Origin is made relative to the centre and normalised: on a 400x200 child, origin
        // (300,50) becomes (0.25,-0.25).
        var centerOfImage = new Vector(Child.RenderSize.Width / 2.0, Child.RenderSize.Height / 2.0);
        var position      = e.ManipulationOrigin - centerOfImage;
        position.X /= Child.RenderSize.Width;
        position.Y /= Child.RenderSize.Height;
        // Only the X scale factor is used; 2.0 - deltaScale mirrors it around one, so a delta
        // scale of 1.1 gives 0.9 and 0.9 gives 1.1.
        var deltaScale = e.DeltaManipulation.Scale.X;
        ZoomDeltaTo(2.0 - deltaScale, position);
    }

    private void PanDeltaTo(Vector move)
    {
        // Skipped when Pan is unbound or CanExecute rejects the vector.
        if (Pan != null && Pan.CanExecute(move))
        {
            Pan.Execute(move);
        }
    }

    private void ZoomDeltaTo(double delta, Point position)
    {
        // CanExecute checks only the point, while Execute receives a (Point, double) tuple of
        // point and factor.
        if (Zoom != null && Zoom.CanExecute(position))
        {
            Zoom.Execute((position, delta));
        }
    }

    private void Border_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (TurnOn)
        {
            Wheel(e);
        }
    }

    private void Border_MouseDown(object? sender, MouseButtonEventArgs e)
    {
        if (TurnOn && e.ChangedButton == MouseButton.Left)
        {
            Pressed(e);
        }

        if (e.ChangedButton == MouseButton.Middle)
        {
            // With IsAlwaysOn set the result is always true, so a middle click cannot turn input
            // handling off.
            this.TurnOn = IsAlwaysOn || !TurnOn;
        }
    }

    private void Border_PreviewMouseUp(object? sender, MouseButtonEventArgs e)
    {
        if (TurnOn && e.ChangedButton == MouseButton.Left)
        {
            // Capture is released before ReleasedCore ends the pan and clears the drag state.
            ReleaseMouseCapture();
            ReleasedCore();
        }
    }

    private void Border_PreviewMouseMove(object? sender, MouseEventArgs e)
    {
        if (TurnOn)
        {
            MouseMoved(e);
        }
    }

    private void Wheel(MouseWheelEventArgs e)
    {
        // The wheel point is normalised the same way as ScaleManipulation's origin, relative to
        // the child's centre.
        var            pos   = e.GetPosition(Child);
        var            size  = Child.RenderSize;
        var            shift = new Vector(size.Width / 2, size.Height / 2);
        var            current = pos - shift;
        ICommand? zoomAction;
        current.X /= Child.RenderSize.Width;
        current.Y /= Child.RenderSize.Height;
        // Positive Delta selects ZoomIn; zero or negative selects ZoomOut.
        if (e.Delta > 0)
        {
            zoomAction = ZoomIn;
        }
        else
        {
            zoomAction = ZoomOut;
        }
        if (zoomAction != null && zoomAction.CanExecute(current))
        {
            zoomAction.Execute(current);
        }

        // Marked handled even when no command ran, so the wheel event does not reach the child.
        e.Handled = true;
    }

    private void Pressed(MouseButtonEventArgs e)
    {
        var pos = e.GetPosition(Child);
        PressedCore(pos);
    }

    private void OnMouseLeave(object? sender, MouseEventArgs e)
    {
        // Runs even when TurnOn is false, so StopPan can be called without a preceding StartPan.
        ReleaseMouseCapture();
        ReleasedCore();
    }

    private void MouseMoved(MouseEventArgs e)
    {
        // Moves with no recorded press are ignored.
        if (_dragStartPosition == null)
        {
            return;
        }

        // Capture is held only while the left button is down; a move with the button up releases
        // capture but is still reported.
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            CaptureMouse();
        }
        else
        {
            ReleaseMouseCapture();
        }

        var pos = e.GetPosition(Child);
        MovedCore(pos);
    }


    /// <summary>
    /// Clearing the previous point makes the first move after a press only seed it, not pan.
    /// </summary>
    private void PressedCore(Point position)
    {
        if (StartPan != null && StartPan.CanExecute(position))
        {
            StartPan.Execute(position);
        }

        _dragStartPosition    = position;
        _dragPreviousPosition = null;
    }

    private void ReleasedCore()
    {
        if (StopPan != null && StopPan.CanExecute(null))
        {
            StopPan.Execute(null);
        }

        _dragStartPosition    = null;
        _dragPreviousPosition = null;
    }

    private void MovedCore(Point position)
    {
        if (_dragPreviousPosition == null)
        {
            _dragPreviousPosition = position;
            return;
        }

        var old = (Point)_dragPreviousPosition;
        // Old minus new: dragging right by 40 px on a 400 px child gives X = -0.1 after the
        // division below.
        var move = new Vector(old.X - position.X, old.Y - position.Y);

        _dragPreviousPosition = position;
        move.X /= Child.RenderSize.Width;
        move.Y /= Child.RenderSize.Height;


        if (Pan != null && Pan.CanExecute(move))
        {
            Pan.Execute(move);
        }
    }

    /// <summary>
    /// Set by PressedCore and cleared by ReleasedCore; MouseMoved uses it only as a non-null flag
    /// for an active drag.
    /// </summary>
    private Point? _dragStartPosition;

    /// <summary>
    /// Last pointer position in the drag; null until the first move after a press.
    /// </summary>
    private Point? _dragPreviousPosition;

    #region Helpers

    private void TurnOnValueChanged()
    {
        // The arrow cursor is used both when TurnOn is false and when ZoomCursor is null.
        var zoomCursor = ZoomCursor ?? Cursors.Arrow;
        Cursor                   = TurnOn ? zoomCursor : Cursors.Arrow;
        // Touch manipulation events are raised only while TurnOn is true.
        IsManipulationEnabled = TurnOn;
    }

    #endregion Helpers
}
