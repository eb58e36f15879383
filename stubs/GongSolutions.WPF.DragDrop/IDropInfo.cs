// Stand-in for gong-wpf-dragdrop (not served here): where dragged data is over, or dropped.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop;

public interface IDropInfo
{
    object Data { get; }

    /// <summary>
    /// The drag, when it started in this application; null for data from elsewhere.
    /// </summary>
    IDragInfo DragInfo { get; }

    /// <summary>
    /// The mouse position relative to VisualTarget.
    /// </summary>
    Point DropPosition { get; }

    /// <summary>
    /// The adorner type (DropTargetAdorners.Highlight, .Insert or a DropTargetAdorner of one's own)
    /// drawn while the drop is allowed; null draws none.
    /// </summary>
    Type DropTargetAdorner { get; set; }

    /// <summary>
    /// The effect the drop would have; None refuses it.
    /// </summary>
    DragDropEffects Effects { get; set; }

    /// <summary>
    /// Where in TargetCollection the data would be inserted.
    /// </summary>
    int InsertIndex { get; }

    RelativeInsertPosition InsertPosition { get; }

    DragDropKeyStates KeyStates { get; }

    /// <summary>
    /// The items of the items control under the mouse, or null.
    /// </summary>
    IEnumerable TargetCollection { get; }

    /// <summary>
    /// The item under the mouse, else the target element's DataContext.
    /// </summary>
    object TargetItem { get; }

    /// <summary>
    /// The element that is the drop target.
    /// </summary>
    UIElement VisualTarget { get; }

    /// <summary>
    /// The item container under the mouse, else the target element.
    /// </summary>
    UIElement VisualTargetItem { get; }
}
