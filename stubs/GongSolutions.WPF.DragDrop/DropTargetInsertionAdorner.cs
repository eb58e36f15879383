// Stand-in for gong-wpf-dragdrop (not served here): a line where the dropped data would be inserted.
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop;

public class DropTargetInsertionAdorner : DropTargetAdorner
{
    public DropTargetInsertionAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement, dropInfo)
    {
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var bounds = TargetItemBounds;
        var y = (DropInfo.InsertPosition & RelativeInsertPosition.AfterTargetItem) != 0 ? bounds.Bottom : bounds.Top;
        drawingContext.DrawLine(new Pen(SystemColors.HighlightBrush, 2), new Point(bounds.Left, y), new Point(bounds.Right, y));
    }
}
