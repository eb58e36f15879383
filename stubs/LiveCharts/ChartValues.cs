// Stand-in for LiveCharts (not served here): an observable list of the values of a series.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LiveCharts.Defaults;

namespace LiveCharts;

public class ChartValues<T> : ObservableCollection<T>, IChartValues
{
    public ChartValues()
    {
    }

    public ChartValues(IEnumerable<T> values) : base(values)
    {
    }

    /// <summary>
    /// Without a registered mapper, a number or an ObservableValue is Y and its index is X.
    /// </summary>
    public IReadOnlyList<ChartPoint> GetPoints()
    {
        var mapper = Charting.GetMapper<T>();
        return this.Select((value, index) => mapper != null
            ? mapper.Map(value, index)
            : new ChartPoint(value, index, index, value is ObservableValue observable ? observable.Value : Convert.ToDouble(value)))
            .ToList();
    }
}
