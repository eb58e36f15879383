// Stand-in for LiveCharts (not served here): how a value of a type becomes a point's X and Y.
using System;

namespace LiveCharts.Configurations;

public class CartesianMapper<T>
{
    private Func<T, int, double> _x = (_, index) => index;
    private Func<T, int, double> _y = (_, _) => 0;

    /// <summary>
    /// X from the value and its index.
    /// </summary>
    public CartesianMapper<T> X(Func<T, int, double> x)
    {
        _x = x;
        return this;
    }

    /// <summary>
    /// Y from the value.
    /// </summary>
    public CartesianMapper<T> Y(Func<T, double> y)
    {
        _y = (value, _) => y(value);
        return this;
    }

    internal ChartPoint Map(T value, int index) => new(value, index, _x(value, index), _y(value, index));
}
