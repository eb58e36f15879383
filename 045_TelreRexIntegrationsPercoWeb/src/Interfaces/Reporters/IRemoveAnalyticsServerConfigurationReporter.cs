namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

/// <summary>
/// Removing an analytics server from the settings: it must be found by host, then saved.
/// </summary>
public interface IRemoveAnalyticsServerConfigurationReporter :
    ISaveConfigurationReporter,
    ISearchAnalyticsServerReporter,
    IUnknowExceptionReporter;
