/*
 * Clears a selector's selection when the left mouse button goes down on the selector's own
 * ScrollViewer instead of on an item, so clicking empty space deselects. The handler is hooked on
 * attach and removed on detach.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public class ResetFocusFromSelectedItemBehavior : Behavior<System.Windows.Controls.Primitives.Selector>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
                AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press inside an item reports an inner element as original source, so only presses
            // landing directly on the ScrollViewer reach the reset. The event is not marked
            // handled, so normal processing continues.
            if (AssociatedObject.SelectedItem != null && e.OriginalSource is ScrollViewer)
                AssociatedObject.SelectedItem = null;
        }
    }
}
