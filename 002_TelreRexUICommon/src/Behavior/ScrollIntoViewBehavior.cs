/*
 * Base for selector behaviors that bring the selected item into view. On each selection change to
 * a non-null item, it updates layout and then calls the subclass's ScrollIntoView.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public abstract class ScrollIntoViewBehavior<T> : Behavior<T>
        where T : System.Windows.Controls.Primitives.Selector
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            T control = (T)sender;
            if (control.SelectedItem == null) return;
            // UpdateLayout runs first so that newly added or resized items have current layout
            // before the subclass scrolls to them. A cleared selection returns early and never
            // scrolls.
            control.Dispatcher.Invoke(() =>
            {
                control.UpdateLayout();
                ScrollIntoView(control);
            });
        }

        protected abstract void ScrollIntoView(T control);

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
