namespace TelreRex.Client.SDK.Helpers;

public static class ArrayHelper
{
    /// <summary>
    /// The items of both segments, one after the other, in a new array; a segment without an
    /// array adds nothing.
    /// </summary>
    public static ArraySegment<T> MergeWith<T>(this ArraySegment<T> first, ArraySegment<T> second)
    {
        var merged = new T[first.Count + second.Count];
        if (first.Array is not null)
            first.CopyTo(merged);
        if (second.Array is not null)
            second.CopyTo(merged, first.Count);
        return merged;
    }
}
