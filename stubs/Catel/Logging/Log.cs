// Stands in for Catel's Catel.Logging.Log: writes to the .NET trace listeners.
using System;
using System.Diagnostics;

namespace Catel.Logging;

public class Log : ILog
{
    public Log(Type targetType) => TargetType = targetType;

    public Type TargetType { get; }

    public void WriteWithData(string message, object extraData, LogEvent logEvent)
        => Trace.WriteLine($"{DateTime.Now:O} [{logEvent}] {TargetType?.FullName}: {message}{(extraData is Exception e ? Environment.NewLine + e : null)}");
}
