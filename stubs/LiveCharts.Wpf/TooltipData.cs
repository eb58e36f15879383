// Stand-in for LiveCharts.Wpf (not served here): what a tooltip shows.
using System.Collections.Generic;

namespace LiveCharts.Wpf;

public class TooltipData
{
    /// <summary>
    /// The points under the mouse.
    /// </summary>
    public List<ChartPoint> Points { get; set; } = new();
}
