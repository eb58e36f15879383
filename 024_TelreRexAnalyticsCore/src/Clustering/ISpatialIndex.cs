/*
 * Declares a searchable index of items, covariant in its item type T.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Clustering;

public interface ISpatialIndex<out T>
{
    IReadOnlyList<T>    Search();
    IReadOnlyList<T>    Search(in Point p, double epsilon);
}
