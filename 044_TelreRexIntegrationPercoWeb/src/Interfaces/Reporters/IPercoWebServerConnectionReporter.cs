/*
 * Receives request errors from a server connection as text, plus unexpected exceptions.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IPercoWebServerConnectionReporter : IUnknowExceptionReporter
{
    void RequestError(string error);
}
