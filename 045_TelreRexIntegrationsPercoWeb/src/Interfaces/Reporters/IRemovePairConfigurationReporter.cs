/*
 * Receives outcomes of removing a binding, including a missing server or pair.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IRemovePairConfigurationReporter :
    ISaveConfigurationReporter,
    IUnknowExceptionReporter,
    ISearchAnalyticsServerReporter
{
    void PairNotFound(string host, uint pointId);
}
