// Stand-in for LiveCharts (not served here): the series that a chart shows.
using System.Collections.ObjectModel;
using LiveCharts.Definitions.Series;

namespace LiveCharts;

public class SeriesCollection : ObservableCollection<ISeriesView>
{
}
