/*
 * Removes duplicate analytics entities from a sequence. The comparer treats two entities as equal
 * when they are the same reference, or when both are non-null with the same runtime type and equal
 * ID. The LINQ extension passes this comparer to Distinct, which keeps the first of each group in
 * source order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.SDK
{
    public class AnalyticsEntityEqualityComparer<T> : IEqualityComparer<T> where T: class, IAnalyticsEntity
    {
        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            // Two different entity classes that share an ID stay distinct, even though they hash
            // alike.
            if (x.GetType() != y.GetType()) return false;
            return x.ID == y.ID;
        }

        public int GetHashCode(T obj)
        {
            // A null entity or a null ID hashes to 0.
            return ((IAnalyticsEntity)obj)?.ID?.GetHashCode()??0;
        }
    }

    public static class AnalyticsLinq
    {
        /// <summary>
        /// Удаляет дубликаты аналитических сущностей
        /// </summary>
        public static IEnumerable<T> DistinctEntities<T>(this IEnumerable<T> collection) where T : class, IAnalyticsEntity
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            return collection.Distinct(new AnalyticsEntityEqualityComparer<T>());
        }
    }
}
