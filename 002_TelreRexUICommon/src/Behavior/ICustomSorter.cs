/*
 * Extends the non-generic comparer with a settable ascending or descending direction.
 */
using System.Collections;
using System.ComponentModel;

namespace TelreRex.UICommon.Behavior;

public interface ICustomSorter : IComparer
{
    ListSortDirection SortDirection
    {
        get;
        set;
    }
}
