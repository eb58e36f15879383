// Stand-in for LiveCharts (not served here): adding many values to a series at once.
using System.Collections;

namespace LiveCharts.Helpers;

public static class ChartValuesExtensions
{
    public static void AddRange(this IChartValues values, IEnumerable items)
    {
        foreach (var item in items)
            values.Add(item);
    }
}
