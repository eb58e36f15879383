// Stand-in for gong-wpf-dragdrop (not served here): the handler of an element that items are dragged from.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop;

public interface IDragSource
{
    /// <summary>
    /// Fills dragInfo.Data and dragInfo.Effects; no data or no effects start no drag.
    /// </summary>
    void StartDrag(IDragInfo dragInfo);

    bool CanStartDrag(IDragInfo dragInfo);

    /// <summary>
    /// Called after a drop target has taken the dragged data.
    /// </summary>
    void Dropped(IDropInfo dropInfo);

    /// <summary>
    /// Called when the drag ends, whatever its result.
    /// </summary>
    void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);

    /// <summary>
    /// Called when the drag ends without a drop.
    /// </summary>
    void DragCancelled();

    /// <summary>
    /// True when the handler has dealt with an exception thrown during the drag; false rethrows it.
    /// </summary>
    bool TryCatchOccurredException(Exception exception);
}
