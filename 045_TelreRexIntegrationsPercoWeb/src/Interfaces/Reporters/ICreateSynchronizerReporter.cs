/*
 * Receives failures from creating a synchronizer, including when no analytics server is available.
 */
using TelreRex.Integrations.PercoWeb.Reporters;

namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface ICreateSynchronizerReporter :
    IAnalyticsServerConnectionReporter,
    IUnknowExceptionReporter,
    IAnalyticsServerSendRequestReporter
{
    void AnalyticsServersIsRequired();
}
