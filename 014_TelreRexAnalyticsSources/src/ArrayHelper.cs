/*
 * Copies nullable array segments end to end into one newly allocated array. It also turns a
 * default segment, whose backing array is null, into a null segment so that the merge skips it.
 */
namespace TelreRex.Analytics.Sources;

internal static class ArrayHelper
{
    public static ArraySegment<T> MergeWith<T>(this ArraySegment<T>? firstSegments,
        params ArraySegment<T>?[] otherSegments)
    {
        // Null segments count as zero length. For example, counts 3, null and 2 give fullLen 5,
        // and the returned segment covers all 5 copied elements.
        var fullLen = (firstSegments?.Count ?? 0) + otherSegments.Sum(x => x?.Count ?? 0);
        var newArray = new T[fullLen];
        var offset = 0;
        offset = FillArray(firstSegments, newArray, offset);
        foreach (var nextSegment in otherSegments) offset = FillArray(nextSegment, newArray, offset);
        return new ArraySegment<T>(newArray, 0, offset);
    }

    private static int FillArray<T>(ArraySegment<T>? firstSegments, T[] combinedArray, int offset)
    {
        if (!firstSegments.HasValue) return offset;
        Array.Copy(firstSegments.Value.Array, firstSegments.Value.Offset, combinedArray, offset,
            firstSegments.Value.Count);
        offset += firstSegments.Value.Count;
        return offset;
    }

    public static ArraySegment<T>? GetSegmentsOrNull<T>(this ArraySegment<T> segment)
    {
        return segment.Array == null ? null : segment;
    }
}
