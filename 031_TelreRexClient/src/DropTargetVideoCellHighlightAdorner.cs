using System.Windows;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;

namespace TelreRex.Client;

/// <summary>
/// While a channel or a cell is dragged over a layout, frames the cell that would take it.
/// </summary>
public class DropTargetVideoCellHighlightAdorner : DropTargetAdorner
{
    public DropTargetVideoCellHighlightAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement, dropInfo)
    {
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        drawingContext.DrawRectangle(null, new Pen(SystemColors.HighlightBrush, 3), TargetItemBounds);
    }
}
