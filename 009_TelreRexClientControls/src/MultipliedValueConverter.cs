/*
 * One-way binding converter that scales an int by a decimal number passed as the converter
 * parameter.
 */
using System;
using System.Globalization;
using Catel.MVVM.Converters;

namespace TelreRex.Client.Controls;

public class MultipliedValueConverter : ValueConverterBase<int>
{
    protected override object? Convert(int value, Type targetType, object? parameter)
    {
        // Only digits and a point parse, in invariant culture: 10 with "1.5" gives 15, fractions
        // truncate toward zero, and a missing or unparsable parameter returns the value unchanged.
        if (float.TryParse((string?)parameter, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var arg))
        {
            return (int)(value * arg);
        }

        return value;
    }

    protected override object ConvertBack(object value, Type targetType, object? parameter)
    {
        throw new NotSupportedException();
    }
}
