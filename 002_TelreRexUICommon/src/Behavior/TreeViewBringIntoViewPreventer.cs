/*
 * An attached property that, on TreeViewItems where it is true, suppresses automatic scrolling
 * into view except after a selection. All items share one static flag. Selection sets the flag,
 * while expanding, collapsing or calling the static setter clears it. A bring-into-view request is
 * marked handled unless the flag is set. Once set, the flag stays on, so later requests also pass
 * until an item expands or collapses.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.UICommon.Behavior;

public static class TreeViewBringIntoViewPreventer
{
    public static readonly DependencyProperty ShouldPreventBringingIntoViewProperty =
        DependencyProperty.RegisterAttached(
            "ShouldPreventBringingIntoView", typeof(bool),
            typeof(TreeViewBringIntoViewPreventer), new PropertyMetadata(false, OnShouldPreventBringingIntoViewChanged));

    /// <summary>
    /// One flag for every item in the process, not one per tree, so a selection in one tree lets a
    /// request in another tree through.
    /// </summary>
    private static bool ShouldBeBroughtIntoView;

    public static void SetShouldPreventBringingIntoView(DependencyObject element, bool value)
    {
        element.SetValue(ShouldPreventBringingIntoViewProperty, value);
        ShouldBeBroughtIntoView = false;
    }

    public static bool GetShouldPreventBringingIntoView(DependencyObject element)
    {
        return (bool) element.GetValue(ShouldPreventBringingIntoViewProperty);
    }

    private static void OnShouldPreventBringingIntoViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TreeViewItem element)
        {
            // Handlers are removed first, so setting true twice doesn't subscribe twice, and
            // setting false leaves no handlers.
            element.RequestBringIntoView -= RequestBringIntoViewPreventer;
            element.Selected -= OnSelected;
            element.Collapsed -= OnCollapsed;
            element.Expanded -= OnExpanded;

            if (object.Equals(e.NewValue, true))
            {
                element.RequestBringIntoView += RequestBringIntoViewPreventer;
                element.Selected += OnSelected;
                element.Collapsed += OnCollapsed;
                element.Expanded += OnExpanded;
            }
        }
    }

    private static void OnCollapsed(object sender, RoutedEventArgs e)
    {
        ShouldBeBroughtIntoView = false;
    }

    private static void OnExpanded(object sender, RoutedEventArgs e)
    {
        ShouldBeBroughtIntoView = false;
    }

    private static void RequestBringIntoViewPreventer(object sender, RequestBringIntoViewEventArgs e)
    {
        // Marking the routed event handled keeps ancestors, such as the enclosing ScrollViewer,
        // from acting on it.
        if (!ShouldBeBroughtIntoView)
            e.Handled = true;
    }

    private static void OnSelected(object sender, RoutedEventArgs e)
    {
        ShouldBeBroughtIntoView = true;
    }
}
