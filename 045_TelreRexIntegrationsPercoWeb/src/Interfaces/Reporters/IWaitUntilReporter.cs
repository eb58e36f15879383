/*
 * Receives wait outcomes: connection errors and an expired timeout.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IWaitUntilReporter : IAnalyticsServerConnectionReporter, IUnknowExceptionReporter
{
    void Timeout();
}
