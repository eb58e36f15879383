// Stand-in for gong-wpf-dragdrop (not served here): the base of what is drawn over a drop target
// while a drop there is allowed.
using System.Windows;
using System.Windows.Documents;

namespace GongSolutions.Wpf.DragDrop;

/// <summary>
/// Created by type, with the drop target as adornedElement; a subclass draws in OnRender.
/// </summary>
public abstract class DropTargetAdorner : Adorner
{
    protected DropTargetAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement)
    {
        DropInfo = dropInfo;
        IsHitTestVisible = false;
    }

    /// <summary>
    /// The latest position of the drag over the target.
    /// </summary>
    public IDropInfo DropInfo { get; internal set; }

    /// <summary>
    /// The bounds of the item under the mouse, relative to the adorned element.
    /// </summary>
    protected Rect TargetItemBounds
    {
        get
        {
            var item = DropInfo.VisualTargetItem;
            if (item == null || item == AdornedElement || !item.IsDescendantOf(AdornedElement))
                return new Rect(AdornedElement.RenderSize);
            return item.TransformToAncestor(AdornedElement).TransformBounds(new Rect(item.RenderSize));
        }
    }
}
