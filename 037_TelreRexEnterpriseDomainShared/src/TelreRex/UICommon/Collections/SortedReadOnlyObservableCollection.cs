using System.Collections.ObjectModel;

namespace TelreRex.UICommon.Collections;

/// <summary>
/// Read-only view of a list that its owner keeps sorted.
/// </summary>
public class SortedReadOnlyObservableCollection<T> : ReadOnlySyncObservableCollection<T>, ISortedReadOnlyObservableCollection<T>
{
    public SortedReadOnlyObservableCollection(ObservableCollection<T> list, object syncRoot)
        : base(list, syncRoot)
    {
    }

    public bool TryBinarySearch(Func<T, int> compare, out T result)
    {
        var low = 0;
        var high = Count - 1;
        while (low <= high)
        {
            var middle = low + (high - low) / 2;
            var order = compare(this[middle]);
            if (order == 0)
            {
                result = this[middle];
                return true;
            }
            if (order < 0)
                low = middle + 1;
            else
                high = middle - 1;
        }
        result = default!;
        return false;
    }
}
