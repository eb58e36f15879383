/*
 * Searches the WPF visual and logical trees. Downward searches go depth-first by type, name or
 * predicate. Upward walks find a typed ancestor, the root or a depth count. The downward searches
 * by type and name call ApplyTemplate so that templated children exist before they are counted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelreRex.Client.VirtualTree;

internal static class VisualHelper
{
    /// <summary>
    /// Returns null when there is no ItemsPresenter. The presenter is not a Panel, so the second
    /// search goes down to the first Panel below it.
    /// </summary>
    internal static DependencyObject FindItemsHost(DependencyObject parent)
    {
        var itemsPresenter = FindChild<ItemsPresenter>(parent);

        return itemsPresenter != null ? FindChild<Panel>(itemsPresenter) : null;
    }

    /// <summary>
    /// Each child is tested before its own subtree, and obj itself is never tested, so the first
    /// match in visual order wins.
    /// </summary>
    internal static T FindChild<T>(DependencyObject obj, Predicate<T> predicate) where T : DependencyObject
    {
        var childrenCount = VisualTreeHelper.GetChildrenCount(obj);

        for (var i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(obj, i);

            if (child != null && child is T typedChild && predicate(typedChild))
                return typedChild;

            var result = FindChild(child, predicate);

            if (result != null)
                return result;
        }

        return null;
    }

    internal static DependencyObject FindChild(DependencyObject parent, string name)
    {
        if (parent == null || string.IsNullOrEmpty(name))
            return null;

        if (parent is FrameworkElement && (parent as FrameworkElement).Name == name)
            return parent;

        DependencyObject foundChild = null;

        // Without this, a control that has not been rendered yet can report no visual children.
        if (parent is FrameworkElement) (parent as FrameworkElement).ApplyTemplate();

        int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

        for (int i = 0; i < childrenCount; i++)
        {
            foundChild = FindChild(VisualTreeHelper.GetChild(parent, i), name);

            if (foundChild != null)
                break;
        }

        return foundChild;
    }

    internal static T FindChild<T>(DependencyObject parent) where T : DependencyObject
    {
        if (parent == null) return default(T);

        // The starting node can match, so callers that want only descendants must start below it.
        if (parent is T) return parent as T;

        DependencyObject foundChild = null;

        if (parent is FrameworkElement) (parent as FrameworkElement).ApplyTemplate();

        int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

        for (int i = 0; i < childrenCount; i++)
        {
            foundChild = FindChild<T>(VisualTreeHelper.GetChild(parent, i));

            if (foundChild != null) break;
        }

        return foundChild as T;
    }

    internal static T FindVisualParent<T>(DependencyObject element) where T : DependencyObject
    {
        // The walk starts at element itself. Casting with as UIElement turns any other kind of
        // parent into null, which ends the walk.
        for (var parent = element; parent != null; parent = VisualTreeHelper.GetParent(parent) as UIElement)
        {
            if (parent is T typedParent)
                return typedParent;
        }

        return null;
    }

    internal static T FindLogicalParent<T>(UIElement element) where T : UIElement
    {
        for (UIElement parent = element; parent != null; parent = LogicalTreeHelper.GetParent(parent) as UIElement)
        {
            if (parent is T typedParent)
                return typedParent;
        }

        return null;
    }

    internal static DependencyObject FindVisualRoot(DependencyObject element)
    {
        DependencyObject root = null;
        DependencyObject parent = element;
        while (parent != null)
        {
            root = parent;
            // The last UIElement reached is returned, or element itself if there is none; a null
            // element gives null.
            parent = VisualTreeHelper.GetParent(parent) as UIElement;
        }

        return root;
    }

    internal static int GetDeep(UIElement element)
    {
        var result = 0;
        DependencyObject parent = element;

        // The final null step is counted too: a parentless element gives 1, and a child of the
        // root gives 2.
        do
        {
            parent = VisualTreeHelper.GetParent(parent);
            result++;

        } while (parent != null);

        return result;
    }
}
