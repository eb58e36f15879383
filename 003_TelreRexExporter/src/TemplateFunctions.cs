using Serilog.Events;

namespace TelreRex.Exporter;

/// <summary>
/// Functions of the console log's template that Serilog.Expressions 5.0, the version served, lacks.
/// </summary>
internal static class TemplateFunctions
{
    /// <summary>
    /// Replace(text, old, new): every occurrence of old in text becomes new; undefined unless all
    /// three are strings.
    /// </summary>
    public static LogEventPropertyValue? Replace(LogEventPropertyValue? text, LogEventPropertyValue? oldValue,
        LogEventPropertyValue? newValue)
    {
        if (text is ScalarValue { Value: string input } && oldValue is ScalarValue { Value: string old and not "" }
            && newValue is ScalarValue { Value: string replacement })
        {
            return new ScalarValue(input.Replace(old, replacement));
        }

        return null;
    }
}
