/*
 * Gives the attached element keyboard focus once it has loaded.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class SetFocusOnAppearanceBehavior : Behavior<FrameworkElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject != null)
        {
            AssociatedObject.Loaded += OnLoaded;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.Loaded -= OnLoaded;
        }

        base.OnDetaching();
    }

    /// <summary>
    /// Loaded fires again after an unload and reload, so focus is requested on each appearance.
    /// Focus does nothing if the element can't take focus.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        ((FrameworkElement) sender).Focus();
    }
}
