/*
 * Receives the host for which no analytics server was found.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface ISearchAnalyticsServerReporter
{
    void AnalyticsServerNotFound(string host);
}
