// Stand-in for LiveCharts.Wpf (not served here): what a legend shows of one series.
using System.Windows.Media;

namespace LiveCharts.Wpf;

public class SeriesViewModel
{
    public string Title { get; set; }

    public Brush Fill { get; set; }

    public Brush Stroke { get; set; }
}
