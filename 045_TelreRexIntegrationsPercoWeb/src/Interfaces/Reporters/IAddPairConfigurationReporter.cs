/*
 * Receives outcomes of adding a binding. It spans configuration saving, channel verification,
 * analytics server lookup and PERCo-Web connection, and adds a missing verify point.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IAddPairConfigurationReporter :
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
    void VerifyPointNotFound(uint pointId);
}
