/*
 * Adds an extension that swaps the keys and values of a read-only dictionary.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
	public static class Collections
	{
		public static IReadOnlyDictionary<TValue, TKey> CreateReverseDictionary<TKey, TValue>(
			this IReadOnlyDictionary<TKey, TValue> dictionary)
		{
			// Duplicate values collapse to one entry holding the key met last in enumeration, e.g.
			// a→1 then b→1 gives 1→b.
			var reversed = new Dictionary<TValue, TKey>();
			foreach (var pair in dictionary)
				reversed[pair.Value] = pair.Key;
			return reversed;
		}
	}
}
