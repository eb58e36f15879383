/*
 * Turns drags on the camera view's thumbs into calls to bound commands and leaves every change of
 * state to those commands. The button handler passes its raw drag change as a Point. The four
 * corner handlers feed one helper that turns the change into a scale factor relative to the
 * rendered size. The rotation handler turns the dragged thumb position into an angle around the
 * control's center. Each handler reads its command at event time and does nothing if the command
 * is null or refuses the computed value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Catel.MVVM;
using DependencyProperty = System.Windows.DependencyProperty;
using Math = System.Math;
using Thumb = System.Windows.Controls.Primitives.Thumb;
using UserControl = Catel.Windows.Controls.UserControl;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// ObjectMapCameraView.xaml 的交互逻辑
/// </summary>
public partial class ObjectMapCameraView : UserControl
{
    public static readonly DependencyProperty ButtonOnDragCommandProperty = DependencyProperty.Register(
        nameof(ButtonOnDragCommand), typeof(Command<Point>),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty SetScaleCommandProperty = DependencyProperty.Register(
        nameof(SetScaleCommand), typeof(Command<double>),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty AngleDragCommandProperty = DependencyProperty.Register(
        nameof(AngleDragCommand), typeof(Command<double>),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
        nameof(IsEditing), typeof(bool),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty ShowCameraCommandProperty = DependencyProperty.Register(
        nameof(ShowCameraCommand), typeof(Command<ObjectMapCamera>),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(
        nameof(IsEditMode), typeof(bool),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty RenderPanelWidthProperty = DependencyProperty.Register(
        nameof(RenderPanelWidth), typeof(double),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty RenderPanelHeightProperty = DependencyProperty.Register(
        nameof(RenderPanelHeight), typeof(double),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty CameraSizeProperty = DependencyProperty.Register(
        nameof(CameraSize), typeof(double),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty ClassicModeProperty = DependencyProperty.Register(
        nameof(ClassicMode), typeof(bool),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty ToolTipOpeningCommandProperty = DependencyProperty.Register(
        nameof(ToolTipOpeningCommand), typeof(Command),
        typeof(ObjectMapCameraView));

    public static readonly DependencyProperty ToolTipClosingCommandProperty = DependencyProperty.Register(
        nameof(ToolTipClosingCommand), typeof(Command),
        typeof(ObjectMapCameraView));

    public ObjectMapCameraView()
    {
        InitializeComponent();
    }

    public double RenderPanelWidth
    {
        get => (double)GetValue(RenderPanelWidthProperty);
        set => SetValue(RenderPanelWidthProperty, value);
    }

    public double RenderPanelHeight
    {
        get => (double)GetValue(RenderPanelHeightProperty);
        set => SetValue(RenderPanelHeightProperty, value);
    }

    public Command<Point>? ButtonOnDragCommand
    {
        get => (Command<Point>)GetValue(ButtonOnDragCommandProperty);
        set => SetValue(ButtonOnDragCommandProperty, value);
    }

    public Command<double>? SetScaleCommand
    {
        get => (Command<double>)GetValue(SetScaleCommandProperty);
        set => SetValue(SetScaleCommandProperty, value);
    }

    public Command<double>? AngleDragCommand
    {
        get => (Command<double>)GetValue(AngleDragCommandProperty);
        set => SetValue(AngleDragCommandProperty, value);
    }

    public Command<ObjectMapCamera>? ShowCameraCommand
    {
        get => (Command<ObjectMapCamera>)GetValue(ShowCameraCommandProperty);
        set => SetValue(ShowCameraCommandProperty, value);
    }

    public Command? ToolTipOpeningCommand
    {
        get => (Command)GetValue(ToolTipOpeningCommandProperty);
        set => SetValue(ToolTipOpeningCommandProperty, value);
    }

    public Command? ToolTipClosingCommand
    {
        get => (Command)GetValue(ToolTipClosingCommandProperty);
        set => SetValue(ToolTipClosingCommandProperty, value);
    }

    public bool IsEditing
    {
        get => (bool)GetValue(IsEditingProperty);
        set => SetValue(IsEditingProperty, value);
    }

    public bool IsEditMode
    {
        get => (bool)GetValue(IsEditModeProperty);
        set => SetValue(IsEditModeProperty, value);
    }

    public double CameraSize
    {
        get => (double)GetValue(CameraSizeProperty);
        set => SetValue(CameraSizeProperty, value);
    }

    public bool ClassicMode
    {
        get => (bool)GetValue(ClassicModeProperty);
        set => SetValue(ClassicModeProperty, value);
    }

    private void Button_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        // The Point is a displacement, the drag's horizontal and vertical change, not a position
        // on the map.
        var point = new Point(e.HorizontalChange, e.VerticalChange);
        if (ButtonOnDragCommand == null)
            return;
        if (ButtonOnDragCommand.CanExecute(point))
            ButtonOnDragCommand.Execute(point);
    }

    /// <summary>
    /// Each axis adds the drag distance as a fraction of the rendered size on that axis. Example:
    /// with a 200 by 100 render size, an outward drag of 20 and 10 gives 1 + 0.1 + 0.1 = 1.2, and
    /// an inward drag of the same size gives 0.8.
    /// </summary>
    private void ExecuteCommand(double x, double y)
    {
        var relativeX = x / RenderSize.Width;
        var relativeY = y / RenderSize.Height;
        // Moves on the two axes can cancel each other: 20 outward and 10 inward on that 200 by 100
        // size gives exactly 1.0, so the command is still called.
        var totalScale = 1.0 + relativeX + relativeY;
        if (SetScaleCommand == null)
            return;
        if (SetScaleCommand.CanExecute(totalScale))
            SetScaleCommand.Execute(totalScale);
    }

    /// <summary>
    /// Outward from the top-left corner is left and up, the negative directions, so both changes
    /// are negated. TopRight negates only the vertical change, BotLeft only the horizontal one, and
    /// BotRight keeps both, so an outward drag is positive at every corner.
    /// </summary>
    private void TopLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(-e.HorizontalChange, -e.VerticalChange);
    }

    private void TopRight_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(e.HorizontalChange, -e.VerticalChange);
    }

    private void BotRight_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(e.HorizontalChange, e.VerticalChange);
    }

    private void BotLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(-e.HorizontalChange, e.VerticalChange);
    }

    private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        var thumb = (Thumb)sender;
        // The thumb's own center is mapped into this control's coordinates. It is then shifted so
        // the origin lies at the control's center, with y still growing downward.
        var thumbCenter = thumb.TranslatePoint(new Point(thumb.ActualWidth / 2, thumb.ActualHeight / 2), this);
        thumbCenter.Offset(-ActualWidth / 2, -ActualHeight / 2);

        // Adding the drag change gives the point the thumb's center is being dragged to, relative
        // to the control's center.
        var x = e.HorizontalChange + thumbCenter.X;
        var y = e.VerticalChange + thumbCenter.Y;
        // The angle from straight up, clockwise, over the whole turn (0 while the thumb is at the center).
        var angle = Math.Atan2(x, -y);
        // The angle is in radians from -π to π. A point to the right of the center gives π/2, one
        // below it gives π, and one to its left gives -π/2. The command receives this absolute
        // angle, not a change.
        if (AngleDragCommand == null)
            return;
        if (AngleDragCommand.CanExecute(angle))
            AngleDragCommand.Execute(angle);
    }
}
