// Stands in for Catel's Catel.Collections.CollectionExtensions.
using System;
using System.Collections.Generic;

namespace Catel.Collections;

public static class CollectionExtensions
{
    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> range)
    {
        if (collection is FastObservableCollection<T> fast)
        {
            fast.AddItems(range);
            return;
        }

        foreach (var item in range)
        {
            collection.Add(item);
        }
    }

    public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
    {
        foreach (var item in collection)
        {
            action(item);
        }
    }
}
