// Stands in for Catel's Catel.Logging.LogListenerBase: the base of a receiver of log entries.
using System;

namespace Catel.Logging;

public abstract class LogListenerBase
{
    protected virtual void Write(ILog log, string message, LogEvent logEvent, object extraData, LogData logData, DateTime time)
    {
    }
}
