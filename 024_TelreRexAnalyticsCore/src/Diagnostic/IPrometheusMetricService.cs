/*
 * Declares setting one named metric value, or several at once from a server status.
 */
using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Diagnostic;

public interface IPrometheusMetricService
{
    void SetValue(string metricName, string help, string name, double value);

    void SetValues(ServerStatus status);
}
