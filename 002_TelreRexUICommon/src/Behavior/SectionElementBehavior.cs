/*
 * Splits a FrameworkElement into TotalCount equal strips along Orientation. While IsActivated is
 * true, it writes the index of the strip under the mouse into the SelectedSection attached
 * property on that element, where bindings or triggers can read it. Leaving the element, or
 * switching IsActivated to false, resets the index to 0. The mouse handlers are added in
 * Initialize and removed in Uninitialize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Catel.Reflection;
using Catel.Windows.Interactivity;

namespace TelreRex.UICommon.Behavior;

public class SectionElementBehavior : BehaviorBase<FrameworkElement>
{
    public static readonly DependencyProperty TotalCountProperty =
        DependencyProperty.Register("TotalCount", typeof(int), typeof(SectionElementBehavior),
            new PropertyMetadata(0));

    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SectionElementBehavior),
            new PropertyMetadata(Orientation.Horizontal));

    public static readonly DependencyProperty IsActivatedProperty =
        DependencyProperty.Register("IsActivated", typeof(bool), typeof(SectionElementBehavior),
            new PropertyMetadata(false, IsActivatedPropertyChangedCallback));

    /// <summary>
    /// Attached, so the value lives on the element rather than on the behavior. Only this class
    /// writes it, because the setter is private.
    /// </summary>
    public static readonly DependencyProperty SelectedSectionProperty =
        DependencyProperty.RegisterAttached("SelectedSection", typeof(int), typeof(SectionElementBehavior));

    public int TotalCount
    {
        get { return (int) GetValue(TotalCountProperty); }
        set { SetValue(TotalCountProperty, value); }
    }

    public Orientation Orientation
    {
        get { return (Orientation) GetValue(OrientationProperty); }
        set { SetValue(OrientationProperty, value); }
    }

    public bool IsActivated
    {
        get { return (bool) GetValue(IsActivatedProperty); }
        set { SetValue(IsActivatedProperty, value); }
    }

    private static void SetSelectedSection(DependencyObject element, int value)
    {
        element.SetValue(SelectedSectionProperty, value);
    }

    public static int GetSelectedSection(DependencyObject element)
    {
        return (int) element.GetValue(SelectedSectionProperty);
    }

    private static void IsActivatedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only a switch to false resets the index. Switching to true waits for the next mouse move
        // to pick a section.
        if ((bool) e.NewValue == false && d is SectionElementBehavior behavior && behavior.AssociatedObject != null)
            SetSelectedSection(behavior.AssociatedObject, 0);
    }

    protected override void Initialize()
    {
        base.Initialize();

        if (AssociatedObject != null)
        {
            AssociatedObject.MouseMove += AssociatedObject_OnMouseMove;
            AssociatedObject.MouseLeave += AssociatedObject_OnMouseLeave;
        }
    }

    protected override void Uninitialize()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.MouseMove -= AssociatedObject_OnMouseMove;
            AssociatedObject.MouseLeave -= AssociatedObject_OnMouseLeave;
        }

        base.Uninitialize();
    }


    private void AssociatedObject_OnMouseLeave(object sender, MouseEventArgs e)
    {
        if (!IsActivated)
        {
            return;
        }

        SetSelectedSection(AssociatedObject, 0);
    }

    private void AssociatedObject_OnMouseMove(object sender, MouseEventArgs e)
    {
        if (!IsActivated)
        {
            return;
        }

        // The position is relative to the element, so 0 is its left or top edge.
        var point = e.GetPosition(AssociatedObject);

        if (Orientation == Orientation.Horizontal)
            SetSelectedSection(AssociatedObject, CalculateSection(point.X, AssociatedObject.ActualWidth));
        else if (Orientation == Orientation.Vertical)
            SetSelectedSection(AssociatedObject, CalculateSection(point.Y, AssociatedObject.ActualHeight));
    }

    /// <summary>
    /// Divides size into TotalCount strips and floors position over strip width. Example: width
    /// 300, TotalCount 3 and X 250 give 250 / 100 = 2.5, so section 2. With TotalCount 0 and a
    /// non-zero size, the double division gives an infinite strip width and therefore section 0,
    /// not an exception.
    /// </summary>
    private int CalculateSection(double position, double size)
    {
        return (int) Math.Floor(position / (size / TotalCount));
    }
}
