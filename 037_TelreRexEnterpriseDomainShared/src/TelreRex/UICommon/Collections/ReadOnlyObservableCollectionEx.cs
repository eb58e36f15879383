namespace TelreRex.UICommon.Collections;

public static class ReadOnlyObservableCollectionEx
{
    /// <summary>
    /// A copy of the items, taken under the collection's SyncRoot.
    /// </summary>
    public static IReadOnlyList<T> GetSnapshot<T>(this IReadOnlyObservableCollection<T> collection)
    {
        lock (collection.SyncRoot)
            return collection.ToArray();
    }
}
