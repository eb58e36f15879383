// Stand-in for LambdaConverters (not served here): IValueConverter built from lambdas.
using System;
using System.Windows.Data;

namespace LambdaConverters;

public static class ValueConverter
{
    /// <summary>
    /// A converter from <typeparamref name="TInput"/> to <typeparamref name="TOutput"/>; without
    /// <paramref name="convertBackFunction"/> a two-way binding leaves its source unchanged.
    /// </summary>
    public static IValueConverter Create<TInput, TOutput>(
        Func<ValueConverterArgs<TInput>, TOutput> convertFunction,
        Func<ValueConverterArgs<TOutput>, TInput> convertBackFunction = null,
        ConverterErrorStrategy errorStrategy = ConverterErrorStrategy.ReturnDefaultValue)
    {
        if (convertFunction == null) throw new ArgumentNullException(nameof(convertFunction));

        return new LambdaValueConverter<TInput, TOutput, object>(
            e => convertFunction(new ValueConverterArgs<TInput>(e.Value, e.Culture)),
            convertBackFunction == null ? null : e => convertBackFunction(new ValueConverterArgs<TOutput>(e.Value, e.Culture)),
            errorStrategy);
    }

    /// <summary>
    /// As above, with the binding's ConverterParameter typed as <typeparamref name="TParameter"/>;
    /// a parameter given as text in XAML is converted to that type.
    /// </summary>
    public static IValueConverter Create<TInput, TOutput, TParameter>(
        Func<ValueConverterArgs<TInput, TParameter>, TOutput> convertFunction,
        Func<ValueConverterArgs<TOutput, TParameter>, TInput> convertBackFunction = null,
        ConverterErrorStrategy errorStrategy = ConverterErrorStrategy.ReturnDefaultValue)
    {
        if (convertFunction == null) throw new ArgumentNullException(nameof(convertFunction));

        return new LambdaValueConverter<TInput, TOutput, TParameter>(convertFunction, convertBackFunction, errorStrategy);
    }
}
