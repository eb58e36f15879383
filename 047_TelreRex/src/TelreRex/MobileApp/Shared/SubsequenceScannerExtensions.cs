using System;
using System.Collections.Generic;

namespace TelreRex.MobileApp.Shared
{
    /// <summary>
    /// Helpers that run a lazy scan to the end and collect every index into a list.
    /// </summary>
    internal static class SubsequenceScannerExtensions
    {
        /// <summary>
        ///     Searches a slice of the buffer for a byte[]
        /// </summary>
        /// <param name="slice">ArraySegment slice to search for the pattern in.</param>
        /// <param name="pattern">pattern to search in the slice.</param>
        /// <returns>the indices of the pattern in the underlying buffer.</returns>
        public static List<int> AllIndicesOf(this ISubsequenceScanner subsequenceScanner, ArraySegment<byte> slice, byte[] pattern)
            => new List<int>(subsequenceScanner.IndicesOf(slice, pattern));

        /// <summary>
        ///     Searches a slice of the buffer for a byte[].
        /// </summary>
        /// <param name="buffer">the buffer to search.</param>
        /// <param name="offset">offset at which to start the search.</param>
        /// <param name="count">offset from the offset to search.</param>
        /// <param name="pattern">pattern to search in the slice.</param>
        /// <returns>the indices of the pattern in the buffer.</returns>
        public static List<int> AllIndicesOf(this ISubsequenceScanner subsequenceScanner, byte[] buffer, int offset, int count, byte[] pattern)
            => new List<int>(subsequenceScanner.IndicesOf(buffer, offset, count, pattern));
    }
}
