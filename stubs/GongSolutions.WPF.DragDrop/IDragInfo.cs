// Stand-in for gong-wpf-dragdrop (not served here): what is dragged and where from.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop;

public interface IDragInfo
{
    /// <summary>
    /// The data that is dragged; set by IDragSource.StartDrag.
    /// </summary>
    object Data { get; set; }

    /// <summary>
    /// The effects the drag allows; set by IDragSource.StartDrag.
    /// </summary>
    DragDropEffects Effects { get; set; }

    /// <summary>
    /// The item the drag started on: an items control's item, else the element's DataContext.
    /// </summary>
    object SourceItem { get; }

    /// <summary>
    /// The items of the items control the drag started in, or null.
    /// </summary>
    IEnumerable SourceCollection { get; }

    /// <summary>
    /// The index of SourceItem in SourceCollection, or -1.
    /// </summary>
    int SourceIndex { get; }

    UIElement VisualSource { get; }
}
