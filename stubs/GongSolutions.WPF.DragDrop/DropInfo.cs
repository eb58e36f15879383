// Stand-in for gong-wpf-dragdrop (not served here): where the dragged data is over a drop target.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop;

internal sealed class DropInfo : IDropInfo
{
    public DropInfo(UIElement target, DragEventArgs e, IDragInfo dragInfo, string dataFormat)
    {
        VisualTarget = target;
        VisualTargetItem = target;
        DragInfo = dragInfo;
        Data = dragInfo != null ? dragInfo.Data : e.Data.GetDataPresent(dataFormat) ? e.Data.GetData(dataFormat) : e.Data;
        DropPosition = e.GetPosition(target);
        KeyStates = e.KeyStates;
        TargetItem = (target as FrameworkElement)?.DataContext;

        if (target is not ItemsControl itemsControl)
            return;

        TargetCollection = itemsControl.ItemsSource ?? itemsControl.Items;
        InsertIndex = itemsControl.Items.Count;

        if (ItemContainers.Find(itemsControl, e.OriginalSource as DependencyObject) is not UIElement container)
        {
            TargetItem = null;
            return;
        }

        var owner = ItemsControl.ItemsControlFromItemContainer(container);
        VisualTargetItem = container;
        TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);
        TargetCollection = owner.ItemsSource ?? owner.Items;

        // Along the panel's direction: the first half is before the item, the second after, and
        // the middle half is its centre as well. A tree item is measured by its header, without
        // the expanded items below it.
        var horizontal = VisualTreeHelper.GetParent(container) is StackPanel { Orientation: Orientation.Horizontal }
            or VirtualizingStackPanel { Orientation: Orientation.Horizontal }
            or WrapPanel { Orientation: Orientation.Horizontal };
        var row = container is TreeViewItem treeItem && treeItem.Template?.FindName("PART_Header", treeItem) is UIElement header
            ? header
            : container;
        var position = e.GetPosition(row);
        var offset = horizontal ? position.X : position.Y;
        var length = horizontal ? row.RenderSize.Width : row.RenderSize.Height;

        InsertPosition = offset < length / 2 ? RelativeInsertPosition.BeforeTargetItem : RelativeInsertPosition.AfterTargetItem;
        if (offset > length / 4 && offset < length * 3 / 4)
            InsertPosition |= RelativeInsertPosition.TargetItemCenter;

        var index = owner.ItemContainerGenerator.IndexFromContainer(container);
        InsertIndex = (InsertPosition & RelativeInsertPosition.AfterTargetItem) != 0 ? index + 1 : index;
    }

    public object Data { get; }

    public IDragInfo DragInfo { get; }

    public Point DropPosition { get; }

    public Type DropTargetAdorner { get; set; }

    public DragDropEffects Effects { get; set; } = DragDropEffects.None;

    public int InsertIndex { get; }

    public RelativeInsertPosition InsertPosition { get; }

    public DragDropKeyStates KeyStates { get; }

    public IEnumerable TargetCollection { get; }

    public object TargetItem { get; }

    public UIElement VisualTarget { get; }

    public UIElement VisualTargetItem { get; }
}
