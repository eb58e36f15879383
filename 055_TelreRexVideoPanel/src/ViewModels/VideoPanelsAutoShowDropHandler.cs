/*
 * Reorders auto-show entries by drag and drop within their list. DragOver accepts only an
 * auto-show view model dragged over a different one, and only between items, showing an insert
 * marker. Drop turns the library's insert position into a target index and moves the item within
 * the target collection.
 */
using GongSolutions.Wpf.DragDrop;
using TelreRex.UICommon;

namespace TelreRex.VideoPanel.ViewModels
{
    public class VideoPanelsAutoShowDropHandler : IDropTarget
    {
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            var source = dropInfo.Data as VideoPanelAutoShowSettingsViewModel;
            var target = dropInfo.TargetItem as VideoPanelAutoShowSettingsViewModel;

            if (ReferenceEquals(source, target) || source == null || target == null)
            {
                return;
            }


            // We can move the item before or after the target item
            if ((dropInfo.InsertPosition & RelativeInsertPosition.TargetItemCenter)
                == RelativeInsertPosition.TargetItemCenter)
            {
                // Over the middle of an item nothing is set, so a drop onto the item itself is
                // refused.
                return;
            }

            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            var source = dropInfo.Data as VideoPanelAutoShowSettingsViewModel;
            var target = dropInfo.TargetItem as VideoPanelAutoShowSettingsViewModel;

            
            // Null when the target list is not this mirror type, in which case the move is
            // skipped.
            var collection = dropInfo.TargetCollection as ObservableViewModelCollection<VideoPanelAutoShowSettingsViewModel, VideoPanelAutoShowSettings>;

            var insertIndex = dropInfo.InsertIndex;
            var sourceIndex = dropInfo.DragInfo.SourceIndex;

            if (ReferenceEquals(source, target) || source == null || target == null)
            {
                return;
            }

            // InsertIndex is the gap the item goes into, counted before removal. Dragging index 1
            // to gap 4 is up: 1 < 3, and the index drops to 3, since taking item 1 out shifts
            // later items down by one. Dragging 3 to gap 1 is down and moves straight to 1.
            // Dragging 2 to gap 2 or 3 drops it beside itself, so nothing moves.
            var isDown = sourceIndex > insertIndex;
            var isUp = sourceIndex < insertIndex - 1;

            if (isUp)
            {
                insertIndex--;
            }

            if (isUp || isDown)
            {
                collection?.MoveSourceItem(sourceIndex, insertIndex);
            }
        }
    }
}
