/*
 * Edits the application's configuration by reading the current value from an options monitor,
 * building a changed copy and writing it to appsettings.json. Each public operation passes two
 * callbacks to one shared save routine. The first builds the new configuration record, or returns
 * null after reporting why it gave up. The second is an async check that can still veto the save.
 * A single-slot semaphore lets only one read-modify-write run at a time. Failures go to the
 * supplied reporter objects instead of being thrown, and callers get null or false when nothing
 * was saved.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using TelreRex.Integration.PercoWeb.Extensions;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Services;

public class ConfigurationEditorService : IConfigurationEditorService, IDisposable
{
    private readonly IOptionsMonitor<Configuration> _optionsMonitor;
    private readonly IAnalyticsServersInfoService _analyticsServersInfoService;
    private readonly IConfigurationRoot _configurationRoot;
    
    /// <summary>
    /// Capacity of one makes this an async mutex around every save; it is released for good in
    /// Dispose.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);
    private readonly JsonSerializerOptions _jsonSerializerOptions = new() { WriteIndented = true };
    /// <summary>
    /// Database hosts that are refused, compared case-insensitively, but only once more than one
    /// analytics server is configured.
    /// </summary>
    private readonly string[] _invalidHosts = { "localhost", "127.0.0.1" };

    public ConfigurationEditorService(
        IConfigurationRoot configurationRoot,
        IOptionsMonitor<Configuration> optionsMonitor, 
        IAnalyticsServersInfoService analyticsServersDatabaseVerify)
    {
        _configurationRoot = configurationRoot;
        _optionsMonitor = optionsMonitor;
        _analyticsServersInfoService = analyticsServersDatabaseVerify;
    }

    /// <summary>
    /// Steps run in a fixed order: take the lock, apply the update, check data annotations, run the
    /// custom check, then write the file. A null from the update means the update already reported
    /// its reason, so nothing more is reported here.
    /// </summary>
    private async Task<bool> SaveConfigurationAsync(
        Func<Configuration, Configuration?> update,
        Func<Configuration, CancellationToken, Task<bool>> validateAsync,
        ISaveConfigurationReporter saveConfigurationErrors,
        CancellationToken cancellationToken)
    {
        // The lock is acquired before the try block, so cancellation while waiting propagates to
        // the caller. Cancellation after this point is caught below and reported as an unknown
        // exception.
        using var _ = await _semaphoreSlim.UseAutoOpenSemaphoreAsync(cancellationToken);

        try
        {
            var configuration = update(_optionsMonitor.CurrentValue);
            if (configuration is null)
            {
                return false;
            }
            
            // The three-argument TryValidateObject overload checks [Required] on properties and
            // type-level validation, not every property attribute, and it does not descend into
            // nested objects.
            ICollection<ValidationResult> results = [];
            if (!Validator.TryValidateObject(configuration, new ValidationContext(configuration), results))
            {
                foreach (var error in results)
                {
                    // A result with a null message is still reported, as an empty string.
                    saveConfigurationErrors.ValidationError(error.ErrorMessage ?? string.Empty);
                }

                return false;
            }
            
            // The custom check runs only after annotation validation passes. Because of the
            // short-circuiting &&, a false result means the file is never written.
            var result = await validateAsync(configuration, cancellationToken);
            return result && await _configurationRoot.SaveConfigurationAsync(configuration, "appsettings.json", _jsonSerializerOptions, cancellationToken);
        }
        catch (UnauthorizedAccessException)
        {
            // Access errors, such as a write to appsettings.json being denied, get their own
            // report; every other exception goes to the general report below.
            saveConfigurationErrors.UnauthorizedAccess();
            return false;
        }
        catch (Exception exception)
        {
            saveConfigurationErrors.UnknowException(exception);
            return false;
        }
    }

    public async Task<Uri?> UpdatePercoWebServerAsync(PercoWebServerDetails percoWebServerDetails, ISaveConfigurationReporter saveConfigurationErrors, CancellationToken cancellationToken)
    {
        // Replaces the whole PercoWebServer section with the given credentials and URI; the custom
        // check always passes.
        var result = await SaveConfigurationAsync(configuration => configuration with
        {
            PercoWebServer = new PercoWebServer
            {
                Credentials = percoWebServerDetails.Credentials,
                Uri = percoWebServerDetails.Uri
            }
        }, (configuration, token) => Task.FromResult(true), saveConfigurationErrors, cancellationToken);

        return result ? percoWebServerDetails.Uri : null;
    }

    public async Task<Uri?> AddAnalyticsServerAsync(AnalyticsServerDetails analyticsServerDetails, IAddAnalyticsServerConfigurationReporter addAnalyticsServerConfigurationReporter, CancellationToken cancellationToken)
    {
        // Appends the new server with no pairs. Duplicates are not caught here but in the check
        // below, by comparing server ids.
        var result = await SaveConfigurationAsync(configuration =>
        {
            var analyticsServer = new AnalyticsServer
            {
                Credentials = analyticsServerDetails.Credentials, Uri = analyticsServerDetails.Uri, Pairs = []
            };

            var analyticsServers = configuration.AnalyticsServers.ToList();
            analyticsServers.Add(analyticsServer);

            return configuration with { AnalyticsServers = analyticsServers };
        },
        async (configuration, cancellationToken) =>
        {
            // Info is fetched for the full list, including the new server; null means the service
            // has already reported the failure.
            var analyticsServersInfo = await _analyticsServersInfoService.GetAnalyticsServersInfoAsync(configuration.AnalyticsServers, addAnalyticsServerConfigurationReporter, cancellationToken);
            if (analyticsServersInfo is null)
            {
                return false;
            }

            if (analyticsServersInfo.Count > 1)
            {
                foreach (var analyticsServerInfo in analyticsServersInfo)
                {
                    var host = _invalidHosts.FirstOrDefault(h => string.Equals(analyticsServerInfo.StorageConnectionSettings.Host, h, StringComparison.OrdinalIgnoreCase));
                    if (host is not null)
                    {
                        addAnalyticsServerConfigurationReporter.DatabaseHostInvalid(analyticsServerInfo.Uri, host);
                        return false;
                    }
                }

                // Every server must use the same database endpoint. For example, db:5432 and
                // db:5433 form two groups, and the save is refused.
                var analyticsServerHosts =
                    analyticsServersInfo.GroupBy(r => new { r.StorageConnectionSettings.Host, r.StorageConnectionSettings.Port });

                if (analyticsServerHosts.Count() > 1)
                {
                    addAnalyticsServerConfigurationReporter.DatabaseHostsIsNotTheSame();
                    return false;
                }
                
                // Two entries sharing a ServerId mean the same analytics server is listed twice,
                // under different URIs; the first repeated id is reported.
                var analyticsServerWithSameId =
                    analyticsServersInfo.GroupBy(r => r.ServerId).FirstOrDefault(r => r.Count() > 1);
                
                if (analyticsServerWithSameId is not null)
                {
                    addAnalyticsServerConfigurationReporter.AnalyticsServerAlreadyExist(analyticsServerWithSameId.Key);
                    return false;
                }
            }

            return true;
        }, addAnalyticsServerConfigurationReporter, cancellationToken);

        return result ? analyticsServerDetails.Uri : null;
    }

    /// <summary>
    /// The host is matched with ordinal, case-sensitive == on Uri.Host. Exactly one server must
    /// match, so both zero matches and several servers on the same host are reported as not found,
    /// and the save is aborted.
    /// </summary>
    public Task<bool> DeleteAnalyticsServerAsync(string host, IRemoveAnalyticsServerConfigurationReporter removeAnalyticsServerConfigurationReporter,
        CancellationToken cancellationToken) =>
        SaveConfigurationAsync(configuration =>
            {
                var analyticsServers = configuration.AnalyticsServers.ToList();
                
                if(analyticsServers.RemoveAll(r => r.Uri.Host == host) != 1)
                {
                    removeAnalyticsServerConfigurationReporter.AnalyticsServerNotFound(host);
                    return null;
                }

                return configuration with { AnalyticsServers = analyticsServers };
            }, (configuration, token) => Task.FromResult(true),
            removeAnalyticsServerConfigurationReporter, cancellationToken);

    /// <summary>
    /// Adds the pair to the server whose URI host matches; existing pairs are not checked for a
    /// duplicate VerifyPointId.
    /// </summary>
    public async Task<Pair?> AddBindingAsync(string host, Pair pair,
        IRemoveAnalyticsServerConfigurationReporter removeAnalyticsServerConfigurationReporter, CancellationToken cancellationToken)
    {
        var result = await SaveConfigurationAsync(configuration =>
            {
                var analyticsServers = configuration.AnalyticsServers.ToList();

                var analyticsServer = analyticsServers.FirstOrDefault(r => r.Uri.Host == host);
                if (analyticsServer is null)
                {
                    removeAnalyticsServerConfigurationReporter.AnalyticsServerNotFound(host);
                    return null;
                }

                // The server record is rebuilt with `with` and added back, so after the save it
                // sits at the end of the list.
                analyticsServers.Remove(analyticsServer);
                var analyticsServerPairs = analyticsServer.Pairs.ToList();
                analyticsServerPairs.Add(pair);
                analyticsServer = analyticsServer with { Pairs = analyticsServerPairs };
                analyticsServers.Add(analyticsServer);

                return configuration with { AnalyticsServers = analyticsServers };
            }, (configuration, token) => Task.FromResult(true),
            removeAnalyticsServerConfigurationReporter, cancellationToken);

        return result ? pair : null;
    }

    /// <summary>
    /// Removes the pair with the given VerifyPointId from the matching server; exactly one pair
    /// must match, or the save is aborted.
    /// </summary>
    public Task<bool> DeleteBindingAsync(string host, uint pointId, ISavePairConfigurationReporter savePairConfigurationReporter,
        CancellationToken cancellationToken) =>
        SaveConfigurationAsync(configuration =>
            {
                var analyticsServers = configuration.AnalyticsServers.ToList();
                
                var analyticsServer = analyticsServers.FirstOrDefault(r => r.Uri.Host == host);
                if(analyticsServer is null)
                {
                    savePairConfigurationReporter.AnalyticsServerNotFound(host);
                    return null;
                }
                
                // The server is taken out before the pair check. If that check fails, the null
                // return throws away this local list, so the stored configuration stays as it was.
                analyticsServers.Remove(analyticsServer);
                var pairs = analyticsServer.Pairs.ToList();

                if (pairs.RemoveAll(r => r.VerifyPointId == pointId) != 1)
                {
                    savePairConfigurationReporter.PairNotFound(host, pointId);
                    return null;
                }

                analyticsServer = analyticsServer with { Pairs = pairs };
                analyticsServers.Add(analyticsServer);
                
                return configuration with { AnalyticsServers = analyticsServers };
            }, (configuration, token) => Task.FromResult(true),
            savePairConfigurationReporter, cancellationToken);

    /// <summary>
    /// Disposing the semaphore ends the service's use; saves started after this cannot take the
    /// lock.
    /// </summary>
    public void Dispose()
    {
        _semaphoreSlim.Dispose();
    }
}
