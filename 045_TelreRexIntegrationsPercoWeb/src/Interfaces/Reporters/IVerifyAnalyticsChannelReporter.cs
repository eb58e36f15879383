/*
 * Receives outcomes of checking an analytics channel, including a channel index not found.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IVerifyAnalyticsChannelReporter :
    IGetAnalyticsServerChannelsReporter,
    ISearchAnalyticsServerReporter,
    IAnalyticsServerConnectionReporter,
    IUnknowExceptionReporter,
    IAnalyticsServerSendRequestReporter
{
    void ChannelNotFound(uint channelIndex);
}
