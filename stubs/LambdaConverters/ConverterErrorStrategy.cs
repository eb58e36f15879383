// Stand-in for LambdaConverters (not served here): what a converter does with a value it cannot take.
namespace LambdaConverters;

public enum ConverterErrorStrategy
{
    /// <summary>
    /// A value (or parameter) that is not of the converter's type gives the default of the result type.
    /// </summary>
    ReturnDefaultValue,

    /// <summary>
    /// A value that is not of the converter's type, or a conversion that throws, gives
    /// DependencyProperty.UnsetValue: the binding shows its FallbackValue, else the target's default.
    /// </summary>
    UseFallbackOrDefaultValue,
}
