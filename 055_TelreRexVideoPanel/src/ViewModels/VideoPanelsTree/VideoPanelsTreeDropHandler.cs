using GongSolutions.Wpf.DragDrop;
using System.Windows;

namespace TelreRex.VideoPanel.ViewModels.VideoPanelsTree {
    /// <summary>
    /// Drop target for the panels tree. DragOver leaves Effects untouched on every early return, so
    /// the library shows no drop there and Drop is not reached for that position.
    /// </summary>
    internal class VideoPanelsTreeDropHandler : IDropTarget {
        void IDropTarget.DragOver(IDropInfo dropInfo) {
            var sourceItem = dropInfo.Data as WidgetVideoPanelsTreeItemViewModel;
            var targetItem = dropInfo.TargetItem as WidgetVideoPanelsTreeItemViewModel;

            // Нельзя перетаскивать в самого себя
            if (sourceItem == targetItem || sourceItem == null || targetItem == null) {
                return;
            }
            // В целевом объекте - файл и перетаскивается непосредственно на него, что невозможно
            //           файл                   непосредственный переход
            bool isTargetDirectory = (targetItem is WidgetVideoPanelsTreeFolder);
            // The position is a flag set, so the center bit is tested with a mask rather than
            // compared for equality.
            bool isDirectlyOn = (dropInfo.InsertPosition & RelativeInsertPosition.TargetItemCenter) == RelativeInsertPosition.TargetItemCenter;
            // A panel cannot hold children, so dropping onto its center is refused. Before and
            // after a panel stay allowed.
            if (!isTargetDirectory && isDirectlyOn) {
                return;
            }

            // В целевом объекте - каталог и перетаскивается непосредственно перед ним, причем каталог развернут, что некрасиво
            bool isInsertAfter = (dropInfo.InsertPosition & RelativeInsertPosition.AfterTargetItem) == RelativeInsertPosition.AfterTargetItem;
            // Inserting after an expanded folder would look like a drop into its first child, so
            // that position is refused.
            if (isTargetDirectory && isInsertAfter && !isDirectlyOn && targetItem.IsExpanded) {
                return;
            }

            // Запрет передвижения элементов
            if (!targetItem.CanDrop(sourceItem)) {
                return;
            }

            // Возникновение Drop-эвента
            dropInfo.DropTargetAdorner = isDirectlyOn ? DropTargetAdorners.Highlight : DropTargetAdorners.Insert;
            // Setting Effects is what enables Drop. Without it the cursor shows a forbidden sign.
            dropInfo.Effects = DragDropEffects.Move | DragDropEffects.Copy;
        }

        /// <summary>
        /// Drop repeats the null and self checks because it cannot rely on the earlier DragOver
        /// having run for the same data.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo) {
            var sourceItem = dropInfo.Data as WidgetVideoPanelsTreeItemViewModel;
            var targetItem = dropInfo.TargetItem as WidgetVideoPanelsTreeItemViewModel;

            // Отмена, если перетаскивается сам в себя либо один из элементов null
            if (sourceItem == targetItem || sourceItem == null || targetItem == null) {
                return;
            }

            // Расположение элемента
            bool isDirectlyOn = (dropInfo.InsertPosition & RelativeInsertPosition.TargetItemCenter) == RelativeInsertPosition.TargetItemCenter;
            bool isInsertBefore = (dropInfo.InsertPosition & RelativeInsertPosition.BeforeTargetItem) == RelativeInsertPosition.BeforeTargetItem;
            bool isInsertAfter = (dropInfo.InsertPosition & RelativeInsertPosition.AfterTargetItem) == RelativeInsertPosition.AfterTargetItem;

            // В зависимости от направления перетаскивания, вызов соответсвенного метода
            // Непосредственно в элемент
            if (isDirectlyOn) {
                targetItem.DropDirectlyOn(sourceItem);
                // Only a drop into a folder selects the moved item, which brings it into view
                // inside the folder.
                sourceItem.IsSelected = true;
                return;
            }

            // До элемента
            if (isInsertBefore) {
                targetItem.DropBefore(sourceItem);
                return;
            }

            //После элемента
            if (isInsertAfter) {
                targetItem.DropAfter(sourceItem);
                return;
            }
        }
    }
}
