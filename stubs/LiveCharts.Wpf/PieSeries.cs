// Stand-in for LiveCharts.Wpf (not served here): a series drawn as one slice of a pie.
namespace LiveCharts.Wpf;

public class PieSeries : Series
{
}
