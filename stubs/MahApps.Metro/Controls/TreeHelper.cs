// Stand-in for MahApps.Metro (not served here): TreeHelper's FindChild, a depth-first search of the
// visual tree below an element for a child of a type and name.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls;

public static class TreeHelper
{
    /// <summary>
    /// The first descendant of type T whose Name is childName (any T when childName is empty), or
    /// null.
    /// </summary>
    public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
    {
        if (parent == null)
        {
            return null;
        }

        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T typed && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
            {
                return typed;
            }

            var found = FindChild<T>(child, childName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
