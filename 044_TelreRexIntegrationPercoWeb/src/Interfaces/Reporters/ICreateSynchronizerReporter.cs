/*
 * Reporter for building a synchronizer, adding a notice that analytics servers are required.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface ICreateSynchronizerReporter : IAnalyticsServerConnectionReporter, IUnknowExceptionReporter, IAnalyticsServerSendRequestReporter
{
    void AnalyticsServersIsRequired();
}
