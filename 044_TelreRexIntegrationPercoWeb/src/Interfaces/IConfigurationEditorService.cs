/*
 * Defines editing of the stored configuration: the Perco server, the analytics servers and their
 * point bindings. Each method takes a reporter for that operation's errors and signals failure
 * with a null or false result, which SettingsController turns into an error response.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IConfigurationEditorService
{
    Task<Uri?> UpdatePercoWebServerAsync(
        PercoWebServerDetails percoWebServerDetails,
        ISaveConfigurationReporter saveConfigurationErrors,
        CancellationToken cancellationToken);

    Task<Uri?> AddAnalyticsServerAsync(
        AnalyticsServerDetails analyticsServerDetails,
        IAddAnalyticsServerConfigurationReporter addAnalyticsServerConfigurationReporter,
        CancellationToken cancellationToken);

    Task<bool> DeleteAnalyticsServerAsync(
        string host,
        IRemoveAnalyticsServerConfigurationReporter removeAnalyticsServerConfigurationReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Adding a binding takes the remove-analytics-server reporter type, not a binding-specific
    /// one.
    /// </summary>
    Task<Pair?> AddBindingAsync(
        string host,
        Pair pair,
        IRemoveAnalyticsServerConfigurationReporter removeAnalyticsServerConfigurationReporter,
        CancellationToken cancellationToken);

    Task<bool> DeleteBindingAsync(
        string host,
        uint pointId,
        ISavePairConfigurationReporter savePairConfigurationReporter,
        CancellationToken cancellationToken);
}
