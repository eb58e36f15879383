/*
 * Copies scanner results into a List, which runs the lazy scan at the call so every match index
 * and any argument exception appear at once.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Utils
{
    internal static class SubsequenceScannerExtensions
    {
        public static List<int> AllIndicesOf(this ISubsequenceScanner subsequenceScanner, ArraySegment<byte> slice, byte[] pattern)
        {
            return new List<int>(subsequenceScanner.IndicesOf(slice, pattern));
        }

        public static List<int> AllIndicesOf(this ISubsequenceScanner subsequenceScanner, byte[] buffer, int offset, int count, byte[] pattern)
        {
            return new List<int>(subsequenceScanner.IndicesOf(buffer, offset, count, pattern));
        }
    }
}
