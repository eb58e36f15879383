// Stand-in for gong-wpf-dragdrop (not served here): presses that start no drag.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop.DragFilters;

public static class DragStartFilter
{
    /// <summary>
    /// False for a press on a scroll bar, a thumb or in a text field, which the press belongs to.
    /// </summary>
    public static bool CanStartDrag(DependencyObject pressed)
        => pressed != null && !pressed.GetSelfAndVisualAncestors().Any(d => d is ScrollBar or Thumb or TextBoxBase or PasswordBox);
}
