// Stand-in for LiveCharts.Wpf (not served here): a tooltip that a chart fills with the points
// under the mouse.
using System.ComponentModel;

namespace LiveCharts.Wpf;

public interface IChartTooltip : INotifyPropertyChanged
{
    TooltipData Data { get; set; }

    /// <summary>
    /// Which points the tooltip shows; null lets the chart choose.
    /// </summary>
    TooltipSelectionMode? SelectionMode { get; set; }
}
