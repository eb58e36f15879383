/*
 * Finds every position where a byte pattern occurs within a range of a byte array, using
 * Boyer-Moore-Horspool skipping. Each pattern's 256-entry shift table is built once, cached under
 * a hash of its bytes, and reused by later scans. Candidates are compared right to left, and
 * matches are yielded lazily.
 */
#nullable disable

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TelreRex.Utils
{
    internal class BoyerMooreHorspool : ISubsequenceScanner
    {
        /// <summary>
        /// Shift tables keyed by pattern hash, shared by every call on this instance.
        /// </summary>
        private readonly ConcurrentDictionary<uint, int[]> _badCharacters = new ConcurrentDictionary<uint, int[]>();

        /// <summary>
        /// Folds each byte in with xor and multiply, then mixes the result with shift rounds.
        /// </summary>
        private static uint GetHash(byte[] data)
        {
            unchecked
            {
                uint hash = 2166136261;

                for (int i = 0; i < data.Length; ++i)
                    hash = (hash ^ data[i]) * 16777619;

                hash += (hash << 13);
                hash ^= (hash >> 7);
                hash += (hash << 3);
                hash ^= (hash >> 17);
                hash += (hash << 5);

                return hash;
            }
        }

        private int[] GetBadCharacters(byte[] pattern)
        {
            uint hash = GetHash(pattern);

            return _badCharacters.GetOrAdd(hash, _ =>
            {
                int patternLength = pattern.Length;

                int[] result = new int[256];

                for (int n = 0; n < 256; ++n)
                    result[n] = patternLength;

                // The last pattern byte is skipped so no shift is zero; for "abcab" (end 4) this
                // gives a=1, b=3, c=2 and 5 for every other byte.
                int end = patternLength - 1;

                for (int n = 0; n < end; ++n)
                    result[pattern[n]] = end - n;

                return result;
            });
        }

        public IEnumerable<int> IndicesOf(ArraySegment<byte> slice, byte[] pattern)
        {
            return IndicesOf(slice.Array, slice.Offset, slice.Count, pattern);
        }

        /// <summary>
        /// As an iterator, this method runs its null checks only when enumeration starts.
        /// </summary>
        public IEnumerable<int> IndicesOf(byte[] buffer, int offset, int count, byte[] pattern)
        {
            if (buffer == null)
                throw new System.ArgumentNullException("buffer");

            if (pattern == null)
                throw new System.ArgumentNullException("pattern");

            int patternLength = pattern.Length;

            if (count == 0 || patternLength == 0 || patternLength > count)
                yield break;

            int[] badCharacters = GetBadCharacters(pattern);

            int lastPatternByte = patternLength - 1;

            for (int result = 0; result <= count - patternLength; )
            {
                int arrayIndex = offset + result;
                // Stops at the first mismatch; reaching n == 0 means a full match.
                for (int n = lastPatternByte; buffer[arrayIndex + n] == pattern[n]; --n)
                {
                    if (n == 0)
                    {
                        // This is the index in buffer with offset included, not relative to the
                        // range.
                        yield return arrayIndex;
                        break;
                    }
                }

                // Shifts by the buffer byte under the pattern's last slot, also after a match, so
                // overlapping matches are still found.
                result += badCharacters[buffer[arrayIndex + lastPatternByte]];
            }
        }
    }
}
