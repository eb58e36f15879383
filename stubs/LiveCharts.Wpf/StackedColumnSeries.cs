// Stand-in for LiveCharts.Wpf (not served here): a series drawn as columns stacked on those of the
// series before it.
using System.Windows;

namespace LiveCharts.Wpf;

public class StackedColumnSeries : Series
{
    public static readonly DependencyProperty MaxColumnWidthProperty = DependencyProperty.Register(
        nameof(MaxColumnWidth), typeof(double), typeof(StackedColumnSeries), new PropertyMetadata(35d));

    public double MaxColumnWidth
    {
        get => (double)GetValue(MaxColumnWidthProperty);
        set => SetValue(MaxColumnWidthProperty, value);
    }
}
