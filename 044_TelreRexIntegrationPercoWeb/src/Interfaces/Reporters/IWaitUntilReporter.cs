/*
 * Reporter for subscription waits, adding a notice for when the wait times out.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IWaitUntilReporter : IAnalyticsServerConnectionReporter, IUnknowExceptionReporter
{
    void Timeout();
}
