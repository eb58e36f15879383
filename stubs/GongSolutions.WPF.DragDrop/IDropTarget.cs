// Stand-in for gong-wpf-dragdrop (not served here): the handler of an element that items are dropped on.
namespace GongSolutions.Wpf.DragDrop;

public interface IDropTarget
{
    /// <summary>
    /// Called while the data is over the element: sets dropInfo.Effects (None refuses the drop) and
    /// may set dropInfo.DropTargetAdorner.
    /// </summary>
    void DragOver(IDropInfo dropInfo);

    void Drop(IDropInfo dropInfo);
}
