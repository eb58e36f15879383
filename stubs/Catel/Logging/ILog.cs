// Stands in for Catel's Catel.Logging.ILog.
using System;

namespace Catel.Logging;

public interface ILog
{
    Type TargetType { get; }

    void WriteWithData(string message, object extraData, LogEvent logEvent);
}
