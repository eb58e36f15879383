// Stand-in for gong-wpf-dragdrop (not served here): the drag handler of a drag source that names none;
// it drags the pressed item.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop;

internal sealed class DefaultDragHandler : IDragSource
{
    public bool CanStartDrag(IDragInfo dragInfo) => dragInfo.SourceItem != null;

    public void StartDrag(IDragInfo dragInfo)
    {
        dragInfo.Data = dragInfo.SourceItem;
        dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
    }

    public void Dropped(IDropInfo dropInfo)
    {
    }

    public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
    {
    }

    public void DragCancelled()
    {
    }

    public bool TryCatchOccurredException(Exception exception) => false;
}
