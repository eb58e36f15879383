// Stand-in for LiveCharts.Wpf (not served here): a legend that a chart fills with its series.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace LiveCharts.Wpf;

public interface IChartLegend : INotifyPropertyChanged
{
    List<SeriesViewModel> Series { get; set; }

    /// <summary>
    /// The direction the legend lists the series in; null lets the chart choose.
    /// </summary>
    Orientation? Orientation { get; set; }
}
