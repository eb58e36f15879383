// Stand-in for LambdaConverters (not served here): what a validation is given.
using System.Globalization;

namespace LambdaConverters;

public readonly struct ValidatorArgs<T>
{
    internal ValidatorArgs(T value, CultureInfo culture)
    {
        Value = value;
        Culture = culture;
    }

    public T Value { get; }

    public CultureInfo Culture { get; }
}
