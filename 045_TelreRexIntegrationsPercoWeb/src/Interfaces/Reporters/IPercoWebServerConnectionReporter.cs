/*
 * Receives PERCo-Web connection failures, request errors given as text, and unauthorized
 * responses.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IPercoWebServerConnectionReporter : IUnknowExceptionReporter
{
    void PercoWebServerConnectionError(Uri uri);

    void PercoWebServerRequestError(string error);

    void PercoWebServerUnauthorized(Uri uri);
}
