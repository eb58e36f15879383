using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TelreRex.MobileApp.Shared
{
    /// <summary>
    /// Horspool search: compares from the last pattern byte backwards and shifts by a per-byte
    /// table keyed to the byte under the window's end.
    /// </summary>
    internal class BoyerMooreHorspool : ISubsequenceScanner
    {
        /// <summary>
        /// Shift tables cached per pattern hash; patterns with colliding hashes share one table,
        /// which would give wrong shifts for the second.
        /// </summary>
        private readonly ConcurrentDictionary<uint, int[]> _badCharacters = new ConcurrentDictionary<uint, int[]>();

        /// <summary>
        /// FNV-1a over the bytes, then a final shift-and-mix, used only as a cache key.
        /// </summary>
        private static uint GetHash(byte[] data)
        {
            var hash = (uint)2166136261;
            for (var i = 0; i < data.Length; ++i)
            {
                hash = (hash ^ data[i]) * 16777619;
            }
            hash += hash << 13;
            hash ^= hash >> 7;
            hash += hash << 3;
            hash ^= hash >> 17;
            hash += hash << 5;
            return hash;
        }

        private int[] GetBadCharacters(byte[] pattern)
        {
            var key = GetHash(pattern);
            var characters = _badCharacters.GetOrAdd(key, _ =>
            {
                // Bytes absent from the pattern shift by the full length; for pattern 00 00 01
                // byte 00 shifts 1 and all others shift 3.
                var badCharacters = pattern.Length;
                var wrokingCharacters = new int[256];
                for (var char_index = 0; char_index < 256; char_index++)
                {
                    wrokingCharacters[char_index] = badCharacters;
                }

                var last_pattern = badCharacters - 1;
                // The last pattern byte is left out so that a shift is never zero.
                for (var pattern_index = 0; pattern_index < last_pattern; pattern_index++)
                {
                    wrokingCharacters[pattern[pattern_index]] = last_pattern - pattern_index;
                }

                return wrokingCharacters;
            });

            return characters;
        }

        /// <summary>
        ///     Searches a slice of the buffer for a byte[].
        /// </summary>
        /// <param name="slice">ArraySegment slice to search for the pattern in.</param>
        /// <param name="pattern">pattern to search in the slice.</param>
        /// <returns>the indices of the pattern in the underlying buffer.</returns>
        public IEnumerable<int> IndicesOf(ArraySegment<byte> slice, byte[] pattern)
            => IndicesOf(slice.Array, slice.Offset, slice.Count, pattern);

        /// <summary>
        ///     Searches a slice of the buffer for a byte[].
        /// </summary>
        /// <param name="buffer">the buffer to search.</param>
        /// <param name="offset">offset at which to start the search.</param>
        /// <param name="count">offset from the offset to search.</param>
        /// <param name="pattern">pattern to search in the slice.</param>
        /// <returns>the indices of the pattern in the buffer.</returns>
        public IEnumerable<int> IndicesOf(byte[] buffer, int offset, int count, byte[] pattern)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (pattern == null)
                throw new ArgumentNullException("pattern");

            var patternLength = pattern.Length;
            // Empty pattern, empty range or a pattern longer than the range yields no indices.
            if (count == 0 || patternLength == 0 || patternLength > count)
            {
                yield break;
            }

            var wrokingCharacters = GetBadCharacters(pattern);
            var lastPatternByte = patternLength - 1;
            var index = 0;
            while (index <= count - patternLength)
            {
                var arrayIndex = offset + index;

                // The loop ends on the first mismatch; reaching index 0 means a full match.
                for (var patternIndex = lastPatternByte; buffer[arrayIndex + patternIndex] == pattern[patternIndex]; patternIndex -= 1)
                {
                    if (patternIndex == 0)
                    {
                        yield return arrayIndex;
                        break;
                    }
                }

                // Shifts are at least one, so matches may overlap and the search always ends.
                index += wrokingCharacters[buffer[arrayIndex + lastPatternByte]];
            }
        }
    }
}
