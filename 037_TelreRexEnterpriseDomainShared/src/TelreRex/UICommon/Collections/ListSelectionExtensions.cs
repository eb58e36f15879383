namespace TelreRex.UICommon.Collections;

public static class ListSelectionExtensions
{
    /// <summary>
    /// The index, in the list as it is before the removal, of the item to select once this item is
    /// gone: the next one, or the previous one for the last item; -1 when the list holds nothing else.
    /// </summary>
    public static int GetSelectedIndexAfterRemovingItem<T>(this IReadOnlyList<T> list, T item)
    {
        var index = list.IndexOf(item);
        if (index < 0)
        {
            return -1;
        }

        return index < list.Count - 1 ? index + 1 : index - 1;
    }

    private static int IndexOf<T>(this IReadOnlyList<T> list, T item)
    {
        var comparer = EqualityComparer<T>.Default;
        for (var i = 0; i < list.Count; i++)
        {
            if (comparer.Equals(list[i], item))
            {
                return i;
            }
        }

        return -1;
    }
}
