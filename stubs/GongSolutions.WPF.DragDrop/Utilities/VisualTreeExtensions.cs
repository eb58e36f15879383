// Stand-in for gong-wpf-dragdrop (not served here): walking up the element tree.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GongSolutions.Wpf.DragDrop.Utilities;

public static class VisualTreeExtensions
{
    /// <summary>
    /// The element and its parents up to the root; text elements, which are not visuals, climb
    /// through their logical parent.
    /// </summary>
    public static IEnumerable<DependencyObject> GetSelfAndVisualAncestors(this DependencyObject element)
    {
        for (var current = element; current != null;
             current = current is Visual or Visual3D ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
        {
            yield return current;
        }
    }
}
