/*
 * Receives outcomes of updating a binding. It also satisfies IAddPairConfigurationReporter, so it
 * can be passed wherever that reporter is expected. The base interfaces listed again here add no
 * members.
 */
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IUpdatePairConfigurationReporter :
    IAddPairConfigurationReporter,
    ISaveConfigurationReporter,
    IUnknowExceptionReporter,
    IVerifyPairConfigurationReporter,
    IVerifyAnalyticsChannelReporter,
    IGetAnalyticsServerChannelsReporter,
    ISearchAnalyticsServerReporter,
    IAnalyticsServerConnectionReporter,
    IAnalyticsServerSendRequestReporter,
    IPercoWebServerConnectionReporter
{
    /// <summary>
    /// Unlike IRemovePairConfigurationReporter, this overload identifies the pair by the whole Pair
    /// rather than a point id.
    /// </summary>
    void PairNotFound(string host, Pair pair);
}
