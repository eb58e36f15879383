/*
 * Finds a byte pattern in a buffer with a plain scan that tests the pattern at each position from
 * the offset onward.
 */
using System;

namespace TelreRex.Export.Utils
{
    internal static class ByteUtils
    {
        /// <summary>
        /// Returns the first match index at or after offsetBuffer, or -1. An empty buffer or
        /// pattern, or a pattern longer than the buffer, gives -1. Example: buffer {1,2,3,1,2},
        /// pattern {1,2} and offset 1 return 3.
        /// </summary>
        public static int FindIndex(ReadOnlySpan<byte> buffer, int offsetBuffer,
            ReadOnlySpan<byte> pattern)
        {
            if (buffer == null || pattern == null ||
                buffer.Length == 0 || pattern.Length == 0 ||
                pattern.Length > buffer.Length) return -1;
            for (var i = offsetBuffer; i < buffer.Length; i++)
            {
                if (IsMatch(buffer[i..], pattern))
                {
                    return i;
                }
            }

            return -1;
        }

        static bool IsMatch(ReadOnlySpan<byte> array, ReadOnlySpan<byte> candidate)
        {
            // Near the end of the buffer, fewer bytes remain than the pattern needs, so there is
            // no match.
            if (candidate.Length > array.Length)
                return false;

            for (int i = 0; i < candidate.Length; i++)
            {
                if (array[i] != candidate[i])
                    return false;
            }

            return true;
        }
    }
}
