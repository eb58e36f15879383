// Stand-in for gong-wpf-dragdrop (not served here): the adorner types a drop handler can choose.
using System;

namespace GongSolutions.Wpf.DragDrop;

public static class DropTargetAdorners
{
    public static Type Highlight => typeof(DropTargetHighlightAdorner);

    public static Type Insert => typeof(DropTargetInsertionAdorner);
}
