/*
 * Reporter for saving a pair configuration, adding a notice when no pair matches a host and point
 * id.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface ISavePairConfigurationReporter : ISaveConfigurationReporter, IUnknowExceptionReporter, ISearchAnalyticsServerReporter
{
    void PairNotFound(string host, uint pointId);
}
