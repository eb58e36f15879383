/*
 * Scrolls a DataGrid to its last item when an item is added at the end of its Items collection, so
 * appended rows stay visible. It listens to the Items change notifications from attach until
 * detach.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public class ScrollToBottomDataGridOnNewItemBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            if (AssociatedObject != null)
                ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged += OnCollectionChanged;
            base.OnAttached();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;
            if (AssociatedObject.Items.Count == 0)
                return;
            // Inserts anywhere else, removals, resets and moves are all ignored. Example: with 5
            // items after the add, only a NewStartingIndex of 4 scrolls.
            if (e.NewStartingIndex != AssociatedObject.Items.Count - 1)
                return;
            ScrollToEnd(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
                ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= OnCollectionChanged;
            base.OnDetaching();
        }

        private static void ScrollToEnd(DataGrid dataGrid)
        {
            var lastItem = dataGrid.Items[dataGrid.Items.Count - 1];
            dataGrid.ScrollIntoView(lastItem);
        }
    }
}
