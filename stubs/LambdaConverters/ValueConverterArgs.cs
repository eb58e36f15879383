// Stand-in for LambdaConverters (not served here): what a one-value conversion is given.
using System.Globalization;

namespace LambdaConverters;

public readonly struct ValueConverterArgs<T>
{
    internal ValueConverterArgs(T value, CultureInfo culture)
    {
        Value = value;
        Culture = culture;
    }

    public T Value { get; }

    public CultureInfo Culture { get; }
}
