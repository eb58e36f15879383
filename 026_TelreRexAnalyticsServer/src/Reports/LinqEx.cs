/*
 * Lazily splits a sequence into consecutive lists of at most pageSize items, checking its
 * arguments before the first page.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.AnalyticsServer.Reports;

public static class LinqEx
{
    public static IEnumerable<IReadOnlyList<T>> SplitIntoPages<T>(this IEnumerable<T> collection, int pageSize)
    {
        if(collection == null)
            throw new ArgumentNullException(nameof(collection));
        if(pageSize <= 0)
            throw new ArgumentOutOfRangeException(nameof(pageSize));
        
        var items = new List<T>(pageSize);
        foreach (var item in collection)
        {
            if (items.Count == pageSize)
            {
                yield return items;
                // A new list follows each yield, so pages already handed out are never changed.
                items = new List<T>(pageSize);
            }
            items.Add(item);
        }
        // The last, possibly partial, page is always yielded, so empty input yields one empty
        // list.
        yield return items;
    }
}
