// Stand-in for LambdaConverters (not served here): what a one-value conversion with a parameter is given.
using System.Globalization;

namespace LambdaConverters;

public readonly struct ValueConverterArgs<T, TParameter>
{
    internal ValueConverterArgs(T value, TParameter parameter, CultureInfo culture)
    {
        Value = value;
        Parameter = parameter;
        Culture = culture;
    }

    public T Value { get; }

    public TParameter Parameter { get; }

    public CultureInfo Culture { get; }
}
