// Stand-in for LiveCharts (not served here): one value of a series placed on the chart.
namespace LiveCharts;

public class ChartPoint
{
    public ChartPoint(object instance, int key, double x, double y)
    {
        Instance = instance;
        Key = key;
        X = x;
        Y = y;
    }

    /// <summary>
    /// The value in the series' Values that the point comes from.
    /// </summary>
    public object Instance { get; }

    /// <summary>
    /// The index of the value in the series' Values.
    /// </summary>
    public int Key { get; }

    public double X { get; }

    public double Y { get; }
}
