// Stand-in for gong-wpf-dragdrop (not served here): where the mouse is on the item under it.
using System;

namespace GongSolutions.Wpf.DragDrop;

[Flags]
public enum RelativeInsertPosition
{
    None = 0,

    /// <summary>
    /// The first half of the item.
    /// </summary>
    BeforeTargetItem = 1,

    /// <summary>
    /// The second half of the item.
    /// </summary>
    AfterTargetItem = 2,

    /// <summary>
    /// The middle half of the item, set together with one of the two above.
    /// </summary>
    TargetItemCenter = 4,
}
