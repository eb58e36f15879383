// Stand-in for LambdaConverters (not served here): what a multi-value conversion is given.
using System.Collections.Generic;
using System.Globalization;

namespace LambdaConverters;

public readonly struct MultiValueConverterArgs<T>
{
    internal MultiValueConverterArgs(IReadOnlyList<T> values, CultureInfo culture)
    {
        Values = values;
        Culture = culture;
    }

    public IReadOnlyList<T> Values { get; }

    public CultureInfo Culture { get; }
}
