// Stand-in for gong-wpf-dragdrop (not served here): the drag that a mouse press on a drag source begins.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop;

internal sealed class DragInfo : IDragInfo
{
    private DragInfo(UIElement visualSource, object sourceItem, IEnumerable sourceCollection, int sourceIndex)
    {
        VisualSource = visualSource;
        SourceItem = sourceItem;
        SourceCollection = sourceCollection;
        SourceIndex = sourceIndex;
    }

    public object Data { get; set; }

    public DragDropEffects Effects { get; set; } = DragDropEffects.None;

    public object SourceItem { get; }

    public IEnumerable SourceCollection { get; }

    public int SourceIndex { get; }

    public UIElement VisualSource { get; }

    /// <summary>
    /// The drag from <paramref name="pressed"/>, inside <paramref name="source"/>; null when an items
    /// control is pressed beside its items.
    /// </summary>
    public static DragInfo Create(UIElement source, DependencyObject pressed)
    {
        if (source is not ItemsControl itemsControl)
            return new DragInfo(source, (source as FrameworkElement)?.DataContext, null, -1);

        var container = ItemContainers.Find(itemsControl, pressed);
        if (container == null)
            return null;

        var owner = ItemsControl.ItemsControlFromItemContainer(container);
        return new DragInfo(source,
            owner.ItemContainerGenerator.ItemFromContainer(container),
            owner.ItemsSource ?? owner.Items,
            owner.ItemContainerGenerator.IndexFromContainer(container));
    }
}

internal static class ItemContainers
{
    /// <summary>
    /// The nearest item container above <paramref name="element"/> that belongs to
    /// <paramref name="itemsControl"/>, or to one of its tree items.
    /// </summary>
    public static DependencyObject Find(ItemsControl itemsControl, DependencyObject element)
        => element?.GetSelfAndVisualAncestors()
            .TakeWhile(d => d != itemsControl)
            .FirstOrDefault(d => ItemsControl.ItemsControlFromItemContainer(d) is { } owner
                                 && (owner == itemsControl || owner is TreeViewItem));
}
