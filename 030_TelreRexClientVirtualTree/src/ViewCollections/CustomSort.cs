/*
 * Adapts a non-generic IComparer into a typed comparer for HierarchyElementDecorator<T> items by
 * passing each pair of elements to it unchanged.
 */
using System.Collections;
using System.Collections.Generic;

namespace TelreRex.Client.VirtualTree.ViewCollections;

public class CustomSort<T> : IComparer<HierarchyElementDecorator<T>> where T : IReadOnlyList<T>
{
    private readonly IComparer _comparer;
    public CustomSort(IComparer comparer)
    {
        _comparer = comparer;
    }
    public int Compare(HierarchyElementDecorator<T> x, HierarchyElementDecorator<T> y)
    {
        return _comparer.Compare(x, y);
    }
}
