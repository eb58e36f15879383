// Stand-in for LiveCharts (not served here): a series of a chart.
namespace LiveCharts.Definitions.Series;

public interface ISeriesView
{
    IChartValues Values { get; set; }

    string Title { get; set; }
}
