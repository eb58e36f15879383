namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

/// <summary>
/// Reading the identity and database settings of analytics servers.
/// </summary>
public interface IGetAnalyticsServersInfoReporter :
    IAnalyticsServerConnectionReporter,
    IAnalyticsServerSendRequestReporter,
    IUnknowExceptionReporter;
