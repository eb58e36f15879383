/*
 * Keeps a window's Topmost in step with a bindable IsTopmost value. Each change is copied to the
 * window at once, and the value is written again whenever the window is deactivated.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class TopmostBindingBehavior : Behavior<Window>
{
    public static readonly DependencyProperty IsTopmostProperty =
        DependencyProperty.Register("IsTopmost", typeof(bool), typeof(TopmostBindingBehavior),
            new PropertyMetadata(false, PropertyChangedCallback));

    public bool IsTopmost
    {
        get { return (bool) GetValue(IsTopmostProperty); }
        set { SetValue(IsTopmostProperty, value); }
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject != null)
        {
            AssociatedObject.Deactivated += AssociatedObject_Deactivated;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.Deactivated -= AssociatedObject_Deactivated;
        }

        base.OnDetaching();
    }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var behavior = (TopmostBindingBehavior) d;
        // A change made before attach isn't applied by this callback; the next deactivation copies
        // the current value.
        if (behavior.AssociatedObject == null)
        {
            return;
        }

        behavior.AssociatedObject.Topmost = (bool) e.NewValue;
    }

    private void AssociatedObject_Deactivated(object sender, EventArgs e)
    {
        // Reapplies the bound value on deactivation, so a Topmost changed directly on the window
        // is put back once the window loses activation.
        AssociatedObject.Topmost = IsTopmost;
    }
}
