/*
 * Receives outcomes of adding an analytics server: saving, connection and request errors, plus
 * database host checks and duplicate detection.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IAddAnalyticsServerConfigurationReporter :
    ISaveConfigurationReporter,
    IUnknowExceptionReporter,
    IGetAnalyticsServersInfoReporter,
    IAnalyticsServerConnectionReporter,
    IAnalyticsServerSendRequestReporter
{
    /// <summary>
    /// Receives the Uri and the host string that was rejected.
    /// </summary>
    void DatabaseHostInvalid(Uri uri, string invalidHost);

    void DatabaseHostsIsNotTheSame();

    void AnalyticsServerAlreadyExist(string serverId);
}
