// Stand-in for LiveCharts.Wpf (not served here): a series drawn as a line.
namespace LiveCharts.Wpf;

public class LineSeries : Series
{
}
