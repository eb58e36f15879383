/*
 * Provides array and list helpers: filling a new array with fresh instances, reading a list
 * element without throwing, and rearranging elements by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace TelreRex.Utils
{
    internal static class ArrayHelper
    {
        [NotNull, ItemNotNull]
        public static T[] CreateArray<T>(int arraySize)
            where T : new()
        {
            var array = new T[arraySize];

            for (var index = 0; index < array.Length; index++)
            {
                // Each slot gets its own new T(), so no element is null.
                array[index] = new T();
            }

            return array;
        }

        public static bool TryGetAt<T>([NotNull] this IReadOnlyList<T> list, int index, out T value)
        {
            // An out-of-range index returns false with the default value instead of throwing.
            if (index < 0 || index >= list.Count)
            {
                value = default;
                return false;
            }

            value = list[index];
            return true;
        }

        public static T[] MoveToHead<T>(this T[] src, params int[] indices)
        {
            var result = new T[src.Length];

            int i;
            for (i = 0; i < indices.Length; i++)
            {
                // Selected elements come first in the given order, and the rest keep their order,
                // so [a,b,c,d] with 2,0 gives [c,a,b,d]; a repeated index overruns the result and
                // throws.
                result[i] = src[indices[i]];
            }

            for (var index = 0; index < src.Length; index++)
            {
                if (indices.Contains(index))
                    continue;
                result[i++] = src[index];
            }

            return result;
        }

        public static void ReOrder<T>(this T[] array, params int[] indices)
        {
            var origin = indices.Select(index => array[index]).ToArray();
            // Values are written back into the same slots sorted ascending, so [a,b,c,d] with 3,1
            // gives [a,d,c,b]; a passed indices array is sorted in place.
            Array.Sort(indices);

            for (var i = 0; i < indices.Length; i++)
                array[indices[i]] = origin[i];
        }
    }
}
