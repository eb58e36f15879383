using Microsoft.Extensions.Logging;

namespace TelreRex.Logging;

/// <summary>
/// Short forms of ILogger.Log. The message is written as it is, not read as a template.
/// </summary>
public static class LogExtensions
{
    public static void Debug(this ILogger logger, string message) => Write(logger, LogLevel.Debug, null, message);

    public static void Debug(this ILogger logger, Exception? exception, string message) => Write(logger, LogLevel.Debug, exception, message);

    public static void Info(this ILogger logger, string message) => Write(logger, LogLevel.Information, null, message);

    public static void Info(this ILogger logger, Exception? exception, string message) => Write(logger, LogLevel.Information, exception, message);

    public static void Error(this ILogger logger, string message) => Write(logger, LogLevel.Error, null, message);

    public static void Error(this ILogger logger, Exception? exception, string message) => Write(logger, LogLevel.Error, exception, message);

    private static void Write(ILogger logger, LogLevel level, Exception? exception, string message)
        => logger.Log(level, default, message, exception, static (state, _) => state);
}
