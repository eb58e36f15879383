// Stand-in for LiveCharts.Wpf (not served here): the base of a chart series, an element that holds
// the values and the look of the series.
using System;
using System.Windows;
using System.Windows.Media;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf;

public abstract class Series : FrameworkElement, ISeriesView
{
    public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
        nameof(Values), typeof(IChartValues), typeof(Series), new PropertyMetadata(null));

    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof(Title), typeof(string), typeof(Series), new PropertyMetadata(null));

    public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
        nameof(Fill), typeof(Brush), typeof(Series), new PropertyMetadata(null));

    public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
        nameof(Stroke), typeof(Brush), typeof(Series), new PropertyMetadata(null));

    public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
        nameof(StrokeThickness), typeof(double), typeof(Series), new PropertyMetadata(0d));

    public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
        nameof(Foreground), typeof(Brush), typeof(Series), new PropertyMetadata(null));

    public static readonly DependencyProperty DataLabelsProperty = DependencyProperty.Register(
        nameof(DataLabels), typeof(bool), typeof(Series), new PropertyMetadata(false));

    public static readonly DependencyProperty LabelPointProperty = DependencyProperty.Register(
        nameof(LabelPoint), typeof(Func<ChartPoint, string>), typeof(Series), new PropertyMetadata(null));

    public IChartValues Values
    {
        get => (IChartValues)GetValue(ValuesProperty);
        set => SetValue(ValuesProperty, value);
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public Brush Fill
    {
        get => (Brush)GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    public Brush Stroke
    {
        get => (Brush)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public double StrokeThickness
    {
        get => (double)GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    /// <summary>
    /// The colour of the data labels.
    /// </summary>
    public Brush Foreground
    {
        get => (Brush)GetValue(ForegroundProperty);
        set => SetValue(ForegroundProperty, value);
    }

    /// <summary>
    /// Whether each point shows its label.
    /// </summary>
    public bool DataLabels
    {
        get => (bool)GetValue(DataLabelsProperty);
        set => SetValue(DataLabelsProperty, value);
    }

    /// <summary>
    /// The text of a point's label; by default its Y.
    /// </summary>
    public Func<ChartPoint, string> LabelPoint
    {
        get => (Func<ChartPoint, string>)GetValue(LabelPointProperty);
        set => SetValue(LabelPointProperty, value);
    }
}
