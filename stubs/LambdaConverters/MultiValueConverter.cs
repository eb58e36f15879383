// Stand-in for LambdaConverters (not served here): IMultiValueConverter built from a lambda.
using System;
using System.Globalization;
using System.Windows.Data;

namespace LambdaConverters;

public static class MultiValueConverter
{
    /// <summary>
    /// A one-way multi-value converter; while any value is not a <typeparamref name="TInput"/>
    /// (a MultiBinding passes UnsetValue until all its sources resolve) the error strategy answers.
    /// </summary>
    public static IMultiValueConverter Create<TInput, TOutput>(
        Func<MultiValueConverterArgs<TInput>, TOutput> convertFunction,
        ConverterErrorStrategy errorStrategy = ConverterErrorStrategy.ReturnDefaultValue)
    {
        if (convertFunction == null) throw new ArgumentNullException(nameof(convertFunction));

        return new LambdaMultiValueConverter<TInput, TOutput>(convertFunction, errorStrategy);
    }

    private sealed class LambdaMultiValueConverter<TInput, TOutput>(
        Func<MultiValueConverterArgs<TInput>, TOutput> convert,
        ConverterErrorStrategy errorStrategy) : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var typed = new TInput[values?.Length ?? 0];
            for (var i = 0; i < typed.Length; i++)
            {
                if (!Arguments.TryCast(values[i], out typed[i]))
                    return Arguments.Failure<TOutput>(errorStrategy);
            }

            return convert(new MultiValueConverterArgs<TInput>(typed, culture));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException("This converter converts one way only.");
    }
}
