namespace TelreRex.Utils;

internal static class ListExtensions
{
    /// <summary>
    /// A new list: the items, then the one added.
    /// </summary>
    public static IReadOnlyList<T> AppendToList<T>(this IReadOnlyList<T> list, T item)
    {
        var result = new List<T>(list.Count + 1);
        result.AddRange(list);
        result.Add(item);
        return result;
    }

    /// <summary>
    /// The index of the first item that matches, or -1.
    /// </summary>
    public static int IndexOf<T>(this IReadOnlyList<T> list, Func<T, bool> match)
    {
        for (var i = 0; i < list.Count; i++)
            if (match(list[i]))
                return i;
        return -1;
    }
}
