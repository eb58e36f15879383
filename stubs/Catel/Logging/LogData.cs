// Stands in for Catel's Catel.Logging.LogData: extra values of a log entry.
using System.Collections.Generic;

namespace Catel.Logging;

public class LogData : Dictionary<string, object>
{
}
