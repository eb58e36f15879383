using System;
using System.Collections.ObjectModel;

namespace TelreRex.Configurator.SDK.Helpers;

/// <summary>
/// Keeps the newest items only: past the limit, the oldest ones are dropped.
/// </summary>
public class LimitedObservableCollection<T> : ObservableCollection<T>
{
    private readonly int _limit;

    public LimitedObservableCollection(int limit)
    {
        if (limit < 1)
            throw new ArgumentOutOfRangeException(nameof(limit));
        _limit = limit;
    }

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        while (Count > _limit)
            RemoveAt(0);
    }
}
