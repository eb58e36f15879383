// Stand-in for LiveCharts.Wpf (not served here): a series drawn as columns.
using System.Windows;

namespace LiveCharts.Wpf;

public class ColumnSeries : Series
{
    public static readonly DependencyProperty MaxColumnWidthProperty = DependencyProperty.Register(
        nameof(MaxColumnWidth), typeof(double), typeof(ColumnSeries), new PropertyMetadata(35d));

    public double MaxColumnWidth
    {
        get => (double)GetValue(MaxColumnWidthProperty);
        set => SetValue(MaxColumnWidthProperty, value);
    }
}
