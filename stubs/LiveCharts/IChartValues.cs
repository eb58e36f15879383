// Stand-in for LiveCharts (not served here): the values of a series.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace LiveCharts;

public interface IChartValues : IList, INotifyCollectionChanged
{
    /// <summary>
    /// The values placed on the chart, through the mapper that Charting.For registered for their type.
    /// </summary>
    IReadOnlyList<ChartPoint> GetPoints();
}
