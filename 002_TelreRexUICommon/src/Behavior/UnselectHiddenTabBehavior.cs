/*
 * Moves a TabControl's selection off a tab that is no longer Visible, onto the next tab that still
 * is. Each TabItem in Items gets an IsVisibleChanged handler on Loaded and loses it on Unloaded.
 * Only items that are themselves TabItem instances are watched; data items are not.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class UnselectHiddenTabBehavior : Behavior<TabControl>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject != null)
        {
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            AssociatedObject.Unloaded += AssociatedObjectOnUnloaded;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            AssociatedObject.Unloaded -= AssociatedObjectOnUnloaded;
        }

        base.OnDetaching();
    }

    private void AssociatedObjectOnUnloaded(object sender, RoutedEventArgs e)
    {
        foreach (var item in AssociatedObject.Items)
        {
            if (item is TabItem tabItem)
            {
                tabItem.IsVisibleChanged -= TabItem_IsVisibleChanged;
            }
        }
    }

    private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
    {
        foreach (var item in AssociatedObject.Items)
        {
            if (item is TabItem tabItem)
            {
                tabItem.IsVisibleChanged += TabItem_IsVisibleChanged;

                // A collapsed tab named ConnectionsTab is set to Visible and straight back to
                // Collapsed after its handler is attached. It ends as it started, and any change
                // event the round trip raises reaches that handler.
                if (tabItem.Name == "ConnectionsTab" && tabItem.Visibility == Visibility.Collapsed)
                {
                    tabItem.Visibility = Visibility.Visible;
                    tabItem.Visibility = Visibility.Collapsed;
                }
            }
        }
    }

    private void TabItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var itemCollection = AssociatedObject.Items;
        // Runs on a change of any watched tab, not only the selected one, but acts only when the
        // selected tab isn't Visible. Hidden counts the same as Collapsed.
        if (AssociatedObject.SelectedItem is TabItem selectedTab && selectedTab.Visibility != Visibility.Visible)
        {
            int currentIndex = AssociatedObject.SelectedIndex;
            int itemsCount = itemCollection.Count;

            // Steps forward and wraps: with 4 tabs, index 3 moves to 0. Tabs that are not
            // Visible are stepped over.
            int newIndex = currentIndex;
            for (int step = 1; step < itemsCount; step++)
            {
                int candidate = currentIndex + step;
                if (candidate >= itemsCount)
                {
                    candidate -= itemsCount;
                }

                // An item that isn't a TabItem is taken as selectable, because its visibility
                // can't be read here.
                if (itemCollection[candidate] is not TabItem tab || tab.Visibility == Visibility.Visible)
                {
                    newIndex = candidate;
                    break;
                }
            }

            // If no other tab qualifies, newIndex stays at the current index and the selection is
            // left as it was.
            AssociatedObject.SelectedIndex = newIndex;
        }
    }
}
