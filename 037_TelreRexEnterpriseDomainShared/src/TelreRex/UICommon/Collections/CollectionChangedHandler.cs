using System.Collections.Specialized;

namespace TelreRex.UICommon.Collections;

/// <summary>
/// Turns a collection's change events into calls with the items that came and went. Items that are
/// there at construction are not reported. A Reset is reported by comparing with the items seen
/// before it.
/// </summary>
public sealed class CollectionChangedHandler<T> : IDisposable
{
    private readonly INotifyCollectionChanged _collection;
    private readonly Action<IEnumerable<T>> _onAdded;
    private readonly Action<IEnumerable<T>> _onRemoved;
    private readonly object _sync = new();
    private List<T> _known;

    public CollectionChangedHandler(INotifyCollectionChanged collection, Action<IEnumerable<T>> onAdded, Action<IEnumerable<T>> onRemoved)
    {
        _collection = collection ?? throw new ArgumentNullException(nameof(collection));
        _onAdded = onAdded ?? throw new ArgumentNullException(nameof(onAdded));
        _onRemoved = onRemoved ?? throw new ArgumentNullException(nameof(onRemoved));
        _known = Snapshot();
        _collection.CollectionChanged += OnCollectionChanged;
    }

    /// <summary>
    /// Handles Add, Remove and Replace; a Reset carries no items and gives no calls here.
    /// </summary>
    public static void ProcessCollectionChangedEventArgs(NotifyCollectionChangedEventArgs e,
        Action<IEnumerable<T>> onAdded, Action<IEnumerable<T>> onRemoved)
    {
        if (e.Action == NotifyCollectionChangedAction.Move)
            return;
        if (e.OldItems is { Count: > 0 })
            onRemoved(e.OldItems.Cast<T>().ToArray());
        if (e.NewItems is { Count: > 0 })
            onAdded(e.NewItems.Cast<T>().ToArray());
    }

    public void Dispose() => _collection.CollectionChanged -= OnCollectionChanged;

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        T[] removed, added;
        lock (_sync)
        {
            var current = Snapshot();
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                removed = _known.Except(current).ToArray();
                added = current.Except(_known).ToArray();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                removed = added = [];
            }
            else
            {
                removed = e.OldItems?.Cast<T>().ToArray() ?? [];
                added = e.NewItems?.Cast<T>().ToArray() ?? [];
            }
            _known = current;
        }
        if (removed.Length > 0)
            _onRemoved(removed);
        if (added.Length > 0)
            _onAdded(added);
    }

    private List<T> Snapshot() => (_collection as IEnumerable<T>)?.ToList() ?? [];
}
