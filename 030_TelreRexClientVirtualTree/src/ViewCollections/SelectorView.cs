/*
 * Declares the sources a selection change can come from, and the delegate signature that reports a
 * selector view with its selected items.
 */
using System.Collections;
using System.Collections.Generic;

namespace TelreRex.Client.VirtualTree.ViewCollections
{
    public enum SelectionChangeSource
    {
        ItemHandler,
        Select,
        Deselect,
        SelectAll,
        DeselectAll,
        SelectBranch,
        DeselectBranch,
        Internal
    }

    public delegate void SelectedChangeHandler(ISelectorView collection, IEnumerable<ISelectable> selected);
}
