/*
 * Receives login failures and connection failures for an analytics server.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IAnalyticsServerConnectionReporter : IUnknowExceptionReporter
{
    void AnalyticsServerUserUnauthorized(Uri uri, string login);

    void AnalyticsServerConnectionError(Uri uri);
}
