using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Finds items by marker, either their marker or their unique marker. Not thread safe: the owner
/// locks around it.
/// </summary>
public class MarkerLookup<T> where T : class, IUniqueMarked
{
    private readonly Dictionary<Marker, T> _byMarker = new();
    private readonly Dictionary<Marker, T> _byUniqueMarker = new();

    /// <summary>
    /// The item with this marker or unique marker; null when none.
    /// </summary>
    public T? Find(Marker marker)
    {
        if (marker == null)
            return null;

        return _byMarker.TryGetValue(marker, out var item) || _byUniqueMarker.TryGetValue(marker, out item)
            ? item
            : null;
    }

    /// <summary>
    /// Adds the item, or replaces the item that had its markers.
    /// </summary>
    public void AddOrUpdate(T item)
    {
        if (item.Marker != null)
            _byMarker[item.Marker] = item;
        if (item.UniqueMarker != null)
            _byUniqueMarker[item.UniqueMarker] = item;
    }

    public void Remove(T item)
    {
        if (item.Marker != null && _byMarker.TryGetValue(item.Marker, out var byMarker) && ReferenceEquals(byMarker, item))
            _byMarker.Remove(item.Marker);
        if (item.UniqueMarker != null && _byUniqueMarker.TryGetValue(item.UniqueMarker, out var byUnique) && ReferenceEquals(byUnique, item))
            _byUniqueMarker.Remove(item.UniqueMarker);
    }

    public void Clear()
    {
        _byMarker.Clear();
        _byUniqueMarker.Clear();
    }
}
