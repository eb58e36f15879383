// Stand-in for LambdaConverters (not served here): the converter that ValueConverter.Create returns.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LambdaConverters;

internal sealed class LambdaValueConverter<TInput, TOutput, TParameter> : IValueConverter
{
    private readonly Func<ValueConverterArgs<TInput, TParameter>, TOutput> _convert;
    private readonly Func<ValueConverterArgs<TOutput, TParameter>, TInput> _convertBack;
    private readonly ConverterErrorStrategy _errorStrategy;

    public LambdaValueConverter(
        Func<ValueConverterArgs<TInput, TParameter>, TOutput> convert,
        Func<ValueConverterArgs<TOutput, TParameter>, TInput> convertBack,
        ConverterErrorStrategy errorStrategy)
    {
        _convert = convert;
        _convertBack = convertBack;
        _errorStrategy = errorStrategy;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => Run(value, parameter, culture, _convert);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => _convertBack == null ? Binding.DoNothing : Run(value, parameter, culture, _convertBack);

    private object Run<TFrom, TTo>(object value, object parameter, CultureInfo culture,
        Func<ValueConverterArgs<TFrom, TParameter>, TTo> function)
    {
        if (!Arguments.TryCast(value, out TFrom typedValue) || !Arguments.TryCastParameter(parameter, out TParameter typedParameter))
            return Arguments.Failure<TTo>(_errorStrategy);

        if (_errorStrategy != ConverterErrorStrategy.UseFallbackOrDefaultValue)
            return function(new ValueConverterArgs<TFrom, TParameter>(typedValue, typedParameter, culture));

        try
        {
            return function(new ValueConverterArgs<TFrom, TParameter>(typedValue, typedParameter, culture));
        }
        catch (Exception)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}

internal static class Arguments
{
    /// <summary>
    /// A value of the type passes, and so does null where the type allows it.
    /// </summary>
    public static bool TryCast<T>(object value, out T result)
    {
        if (value is T typed)
        {
            result = typed;
            return true;
        }

        result = default;
        return value == null && default(T) == null;
    }

    /// <summary>
    /// A parameter written as text in XAML ("128", "0.5") is converted to the parameter type.
    /// </summary>
    public static bool TryCastParameter<T>(object parameter, out T result)
    {
        if (TryCast(parameter, out result))
            return true;

        if (parameter is string text)
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));
            if (converter.CanConvertFrom(typeof(string)))
            {
                try
                {
                    result = (T)converter.ConvertFromInvariantString(text);
                    return true;
                }
                catch (Exception e) when (e is FormatException or NotSupportedException or ArgumentException)
                {
                }
            }
        }

        return false;
    }

    public static object Failure<T>(ConverterErrorStrategy strategy)
        => strategy == ConverterErrorStrategy.UseFallbackOrDefaultValue ? DependencyProperty.UnsetValue : default(T);
}
