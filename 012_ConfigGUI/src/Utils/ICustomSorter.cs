/*
 * IComparer for sorting lists that also carries the sort direction.
 */
using System.Collections;
using System.ComponentModel;

namespace ConfigGUI.Utils;

public interface ICustomSorter : IComparer
{
    ListSortDirection SortDirection { get; set; }
}
