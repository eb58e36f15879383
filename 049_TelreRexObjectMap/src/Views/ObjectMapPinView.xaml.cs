/*
 * Forwards drags on the pin view to MoveCommand as displacements and holds the edit flags and
 * render panel size as dependency properties. MovePinOn passes each drag's horizontal and vertical
 * change as a Point. Moving the pin's data is left entirely to the command, and the control keeps
 * no state of its own besides these property values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Catel.MVVM;
using DependencyProperty = System.Windows.DependencyProperty;
using UserControl = Catel.Windows.Controls.UserControl;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// ObjectMapPinView.xaml 的交互逻辑
/// </summary>
public partial class ObjectMapPinView : UserControl
{
    /// <summary>
    /// Registered under the literal name "MoveCommand", which has to stay equal to the property's
    /// name so that XAML and the property wrapper refer to the same dependency property.
    /// </summary>
    public static readonly DependencyProperty MoveCommandProperty = DependencyProperty.Register(
        "MoveCommand", typeof(Command<Point>),
        typeof(ObjectMapPinView));

    public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(
        nameof(IsEditMode), typeof(bool),
        typeof(ObjectMapPinView));

    public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
        nameof(IsEditing), typeof(bool),
        typeof(ObjectMapPinView));

    public static readonly DependencyProperty RenderPanelWidthProperty = DependencyProperty.Register(
        nameof(RenderPanelWidth), typeof(double),
        typeof(ObjectMapPinView));

    public static readonly DependencyProperty RenderPanelHeightProperty = DependencyProperty.Register(
        nameof(RenderPanelHeight), typeof(double),
        typeof(ObjectMapPinView));

    public ObjectMapPinView()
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

    public Command<Point>? MoveCommand
    {
        // The getter is private, so other code can assign or bind a command but cannot read it
        // back through this property.
        private get => (Command<Point>)GetValue(MoveCommandProperty);
        set => SetValue(MoveCommandProperty, value);
    }

    public bool IsEditMode
    {
        get => (bool)GetValue(IsEditModeProperty);
        set => SetValue(IsEditModeProperty, value);
    }

    public bool IsEditing
    {
        get => (bool)GetValue(IsEditingProperty);
        set => SetValue(IsEditingProperty, value);
    }

    private void MovePinOn(object sender, DragDeltaEventArgs e)
    {
        if (MoveCommand == null)
            return;
        // CanExecute is asked without the point, so whether the move is allowed does not depend on
        // its size. With no command bound, the drag does nothing.
        if (MoveCommand.CanExecute())
        {
            // The Point is the drag's change in this view's coordinates, a displacement rather
            // than a map position.
            MoveCommand.Execute(new Point(e.HorizontalChange, e.VerticalChange));
        }
    }
}
