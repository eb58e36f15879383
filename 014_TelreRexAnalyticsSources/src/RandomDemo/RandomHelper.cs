/*
 * Builds weighted lists for random picking: each item appears as many times as its weight, so a
 * uniform index into the result picks items in proportion to their weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Sources.RandomDemo;

public static class RandomHelper
{
    public static IReadOnlyList<T> CreateProbabilityList<T>(params IEnumerable<(int prob, T item)> items)
        where T : struct
    {
        return CreateProbabilityList(items.Select(x => (x.prob, new Func<T>(() => x.item))));
    }

    /// <summary>
    /// Calls each factory prob times, so (2, f), (1, g) gives [f(), f(), g()]; a weight of 0 adds
    /// nothing, and a negative one throws from Enumerable.Range.
    /// </summary>
    public static IReadOnlyList<T> CreateProbabilityList<T>(IEnumerable<(int prob, Func<T> func)> items)
    {
        return items.SelectMany(x => Enumerable.Range(0, x.prob)
                    .Select(_ => x.func()))
                    .ToArray();
    }
}
