/*
 * Index helpers for ArraySegment that read the backing array relative to the segment's start or
 * end; indexes are checked only against the whole array, not against the segment.
 */
using System;

namespace TelreRex
{
    internal static class ArraySegmentEx
    {
        public static T ElementAt<T>(this ArraySegment<T> segment, int index)
        {
            return segment.Array[segment.Offset + index];
        }

        public static T ElementAtEnd<T>(this ArraySegment<T> segment, int index)
        {
            return segment.Array[segment.End() - 1 - index];
        }

        public static int End<T>(this ArraySegment<T> segment)
        {
            return segment.Offset + segment.Count;
        }
    }
}
