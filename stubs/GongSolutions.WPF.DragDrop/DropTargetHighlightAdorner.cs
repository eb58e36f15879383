// Stand-in for gong-wpf-dragdrop (not served here): a frame around the item that would take the drop.
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop;

public class DropTargetHighlightAdorner : DropTargetAdorner
{
    public DropTargetHighlightAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement, dropInfo)
    {
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        drawingContext.DrawRectangle(null, new Pen(SystemColors.HighlightBrush, 2), TargetItemBounds);
    }
}
