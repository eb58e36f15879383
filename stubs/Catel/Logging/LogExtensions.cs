// Stands in for Catel's Catel.Logging.LogExtensions.
using System;

namespace Catel.Logging;

public static class LogExtensions
{
    public static void Error(this ILog log, Exception exception, string message = null)
        => log.WriteWithData(message ?? exception.Message, exception, LogEvent.Error);
}
