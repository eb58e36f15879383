/*
 * Receives an unknown analytics server host.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface ISearchAnalyticsServerReporter
{
    void AnalyticsServerNotFound(string host);
}
