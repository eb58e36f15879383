/*
 * Holds the transition view's edit flags, render panel size, move command and map selection
 * command as dependency properties. MoveTransitionOn forwards each drag to MoveCommand as a Point
 * built from the horizontal and vertical change, but only when a command is bound and can execute.
 * Moving the transition itself is left to that command, and the control keeps no state beyond its
 * property values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Catel.MVVM;
using DependencyProperty = System.Windows.DependencyProperty;
using UserControl = Catel.Windows.Controls.UserControl;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// ObjectMapTransitionView.xaml 的交互逻辑
/// </summary>
public partial class ObjectMapTransitionView : UserControl
{
    /// <summary>
    /// The literal "MoveCommand" must match the property's name so that XAML and the property
    /// wrapper refer to the same dependency property.
    /// </summary>
    public static readonly DependencyProperty MoveCommandProperty =
        DependencyProperty.Register(
            "MoveCommand", typeof(Command<Point>),
            typeof(ObjectMapTransitionView));

    public static readonly DependencyProperty SelectMapCommandProperty = DependencyProperty.Register(
        nameof(SelectMapCommand), typeof(Command<ObjectMapTransition>),
        typeof(ObjectMapTransitionView));

    public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(
        nameof(IsEditMode), typeof(bool),
        typeof(ObjectMapTransitionView));

    public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
        nameof(IsEditing), typeof(bool),
        typeof(ObjectMapTransitionView));

    public static readonly DependencyProperty RenderPanelWidthProperty = DependencyProperty.Register(
        nameof(RenderPanelWidth), typeof(double),
        typeof(ObjectMapTransitionView));

    public static readonly DependencyProperty RenderPanelHeightProperty = DependencyProperty.Register(
        nameof(RenderPanelHeight), typeof(double),
        typeof(ObjectMapTransitionView));

    public ObjectMapTransitionView()
    {
        InitializeComponent();
    }

    public Command<Point>? MoveCommand
    {
        // Private getter: a command can be set or bound from outside, but only this class reads it
        // through the property.
        private get => (Command<Point>)GetValue(MoveCommandProperty);
        set => SetValue(MoveCommandProperty, value);
    }

    /// <summary>
    /// The viewer's or the events' command that leads to the transition's map; a click runs it
    /// with the transition. Not given in the editor, where the transition is moved.
    /// </summary>
    public Command<ObjectMapTransition>? SelectMapCommand
    {
        get => (Command<ObjectMapTransition>)GetValue(SelectMapCommandProperty);
        set => SetValue(SelectMapCommandProperty, value);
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

    private void MoveTransitionOn(object sender, DragDeltaEventArgs e)
    {
        // With no command bound, a drag has no effect.
        if (MoveCommand == null)
            return;
        // CanExecute is called without the point, so the permission to move does not depend on the
        // drag's size.
        if (MoveCommand.CanExecute())
        {
            // The Point carries the drag's horizontal and vertical change, a displacement rather
            // than a position, which the command turns into the transition's movement.
            MoveCommand.Execute(new Point(e.HorizontalChange, e.VerticalChange));
        }
    }
}
