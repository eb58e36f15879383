/*
 * Declares edits to the stored configuration: the PERCo-Web server details, analytics servers, and
 * bindings of verify points to a host. Every mutating call takes a reporter derived from
 * ISaveConfigurationReporter, which carries ValidationError and UnauthorizedAccess.
 */
using System.Threading;

using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IConfigurationEditorService
{
    Task<ConfigurationDescription> GetConfigurationDescriptionAsync(
        IRemovePairConfigurationReporter removePairConfigurationReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns a Uri after saving the server details.
    /// </summary>
    Task<Uri> UpdatePercoWebServerAsync(
        PercoWebServerDetails percoWebServerDetails,
        ISaveConfigurationReporter saveConfigurationReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns a Uri for the added server. Its reporter can flag an invalid database host, database
    /// hosts that differ, or a server that already exists.
    /// </summary>
    Task<Uri> AddAnalyticsServerAsync(
        AnalyticsServerDetails analyticsServerDetails,
        IAddAnalyticsServerConfigurationReporter addAnalyticsServerConfigurationReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Deletes by host string and returns a bool success flag.
    /// </summary>
    Task<bool> DeleteAnalyticsServerAsync(
        string host,
        IRemoveAnalyticsServerConfigurationReporter removeAnalyticsServerConfigurationReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// A binding is added under a host. The reporter carries pair, channel and PERCo-Web checks, so
    /// the pair can be validated against both sides before it is saved.
    /// </summary>
    Task<PairDescription> AddBindingAsync(
        string host,
        Pair pair,
        IAddPairConfigurationReporter addPairConfigurationReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns the resulting PairDescription. The reporter's PairNotFound overload takes the whole
    /// Pair.
    /// </summary>
    Task<PairDescription> UpdateBindingAsync(
        string host,
        UpdatePairDetails updatePairDetails,
        IUpdatePairConfigurationReporter updatePairConfigurationReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// A binding is identified by its host plus a point id.
    /// </summary>
    Task<bool> DeleteBindingAsync(
        string host,
        uint pointId,
        IRemovePairConfigurationReporter removePairConfigurationReporter,
        CancellationToken cancellationToken);
}
