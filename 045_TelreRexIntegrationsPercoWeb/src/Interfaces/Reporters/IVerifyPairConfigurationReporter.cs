/*
 * Receives outcomes of checking a pair: everything from IVerifyAnalyticsChannelReporter plus
 * PERCo-Web errors and an unverified channel.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IVerifyPairConfigurationReporter :
    IVerifyAnalyticsChannelReporter,
    IGetAnalyticsServerChannelsReporter,
    ISearchAnalyticsServerReporter,
    IAnalyticsServerConnectionReporter,
    IUnknowExceptionReporter,
    IAnalyticsServerSendRequestReporter,
    IPercoWebServerConnectionReporter
{
    void AnalyticsChannelNotVerified(uint channelIndex);
}
