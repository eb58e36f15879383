// Stands in for Catel's Catel.Logging.LogEvent.
namespace Catel.Logging;

public enum LogEvent
{
    Error
}
