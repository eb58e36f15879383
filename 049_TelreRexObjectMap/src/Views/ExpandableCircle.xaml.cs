/*
 * Draws a circle whose size follows Radius and lets a thumb drag change that radius while
 * IsEditable is true. Any Radius change, from a binding or from the drag, runs the change
 * callback, which sets Width and Height to the diameter. DragStarted stores in _onDragRadiusMargin
 * the gap between the radius and the grab point's distance from the center. Each DragDelta adds
 * that gap to the pointer's current distance from the center, writes the result to Radius, and
 * hands it to ChangeRadiusCommand when that command can run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Catel.MVVM;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// ExpandableCircle.xaml 的交互逻辑
/// </summary>
public partial class ExpandableCircle : UserControl
{
    public static readonly DependencyProperty MaxRadiusProperty =
        DependencyProperty.Register(
            nameof(MaxRadius), typeof(double), typeof(ExpandableCircle));

    public static readonly DependencyProperty MinRadiusProperty =
        DependencyProperty.Register(
            nameof(MinRadius), typeof(double), typeof(ExpandableCircle));

    public static readonly DependencyProperty RadiusProperty =
        DependencyProperty.Register(
            nameof(Radius), typeof(double), typeof(ExpandableCircle),
            new PropertyMetadata(RadiusChangedCallback));

    public static readonly DependencyProperty ChangeRadiusCommandProperty =
        DependencyProperty.Register(nameof(ChangeRadiusCommand), typeof(Command<double>), typeof(ExpandableCircle));

    public static readonly DependencyProperty IsEditableProperty =
        DependencyProperty.Register(nameof(IsEditable), typeof(bool), typeof(ExpandableCircle));

    public static readonly DependencyProperty FillProperty =
        DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(ExpandableCircle));

    public static readonly DependencyProperty StrokeProperty =
        DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(ExpandableCircle));

    public ExpandableCircle()
    {
        InitializeComponent();
    }

    public double MaxRadius
    {
        get => (double)GetValue(MaxRadiusProperty);
        set => SetValue(MaxRadiusProperty, value);
    }

    public double MinRadius
    {
        get => (double)GetValue(MinRadiusProperty);
        set => SetValue(MinRadiusProperty, value);
    }

    public double Radius
    {
        get => (double)GetValue(RadiusProperty);
        set => SetValue(RadiusProperty, value);
    }

    private static void RadiusChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var circle = (ExpandableCircle)d;
        // A radius of 50 gives a 100 by 100 control.
        circle.Width = (double)e.NewValue * 2;
        circle.Height = (double)e.NewValue * 2;
    }

    public Command<double> ChangeRadiusCommand
    {
        get => (Command<double>)GetValue(ChangeRadiusCommandProperty);
        set => SetValue(ChangeRadiusCommandProperty, value);
    }

    public bool IsEditable
    {
        get => (bool)GetValue(IsEditableProperty);
        set => SetValue(IsEditableProperty, value);
    }

    public Brush Fill
    {
        get => (Brush)GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    public Brush Stroke
    {
        get => (Brush)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    /// <summary>
    /// Radius minus the grab point's distance from the center at drag start, positive when the grab
    /// lands inside the edge. It keeps its old value when a drag starts while IsEditable is false.
    /// </summary>
    private double _onDragRadiusMargin;

    private void Thumb_OnDragStarted(object sender, DragStartedEventArgs e)
    {
        if (!IsEditable)
            return;
        var centerPoint = new Vector(ActualWidth, ActualHeight);
        var fromCenter = new Vector(e.HorizontalOffset, e.VerticalOffset) - centerPoint / 2;
        // Example: a 100 by 100 control with radius 50, grabbed 40 right of its center, gives a
        // margin of 10.
        _onDragRadiusMargin = Radius - fromCenter.Length;
    }

    private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        if (!IsEditable)
            return;

        var centerPoint = new Vector(ActualWidth, ActualHeight);
        var fromCenter = (Vector)Mouse.GetPosition(this) - centerPoint / 2;
        // Continuing the example, a pointer 60 from the center yields a radius of 70, so the edge
        // stays 10 beyond the pointer. Max stops the radius going below 0 when the pointer nears
        // the center.
        Radius = System.Math.Max(0, fromCenter.Length + _onDragRadiusMargin);
        if (ChangeRadiusCommand?.CanExecute() == true)
        {
            ChangeRadiusCommand.Execute(Radius);
        }
    }
}
