namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

/// <summary>
/// Listing the channels of an analytics server: the server is looked up by host, logged in to and
/// asked.
/// </summary>
public interface IGetAnalyticsServerChannelsReporter :
    ISearchAnalyticsServerReporter,
    IAnalyticsServerConnectionReporter,
    IAnalyticsServerSendRequestReporter,
    IUnknowExceptionReporter;
