// Stand-in for LiveCharts.Wpf (not served here): a series drawn as columns stacked on those of the
// series before it.
namespace LiveCharts.Wpf;

public class StackedColumnSeries : ColumnSeries
{
}
