namespace TelreRex.UICommon.Collections;

/// <summary>
/// A read-only list whose owner keeps it sorted, so that it can be searched by halves.
/// </summary>
public interface ISortedReadOnlyObservableCollection<T> : IReadOnlyObservableCollection<T>
{
    /// <summary>
    /// compare gives a negative number for an item before the one sought, a positive one for an
    /// item after it, and 0 for a match.
    /// </summary>
    bool TryBinarySearch(Func<T, int> compare, out T result);
}
