/*
 * Receives any exception that fits no specific callback. Many reporter interfaces inherit it.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IUnknowExceptionReporter
{
    void UnknowException(Exception exception);
}
