/*
 * Edits the service's stored settings (the PercoWeb server, the analytics servers and each
 * server's pairs of channel index and checkpoint id), writes them to appsettings.json and reloads
 * them. Each public edit builds a new configuration from the monitor's current value and hands it
 * to SaveConfigurationAsync. That method runs under a one-slot semaphore, so edits never
 * interleave their read, validate and write steps. VerifyPairAsync returns three outcomes:
 * verified, failed, or checkpoint missing. The add and update methods act on these outcomes, and
 * GetConfigurationDescriptionAsync deletes pairs whose checkpoint is missing before it builds its
 * result.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using TelreRex.Integrations.PercoWeb.Extensions;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;
using IConfigurationRoot = Microsoft.Extensions.Configuration.IConfigurationRoot;

namespace TelreRex.Integrations.PercoWeb.Services;

public class ConfigurationEditorService : IConfigurationEditorService, IDisposable
{
    private readonly IConfigurationRoot _configurationRoot;
    private readonly IOptionsMonitor<Configuration> _optionsMonitor;
    private readonly IAnalyticsServersInfoService _analyticsServersInfoService;
    private readonly IPercoWebSdkService _percoWebSdkService;
    private readonly IReportersFactory _reportersFactory;
    /// <summary>
    /// Only one save can run at a time, so a second edit cannot read the settings before the first
    /// edit has written and reloaded them.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);
    private readonly JsonSerializerOptions _jsonSerializerOptions = new();
    /// <summary>
    /// These hosts are rejected as a storage host once more than one analytics server is
    /// configured.
    /// </summary>
    private readonly string[] _invalidHosts = ["localhost", "127.0.0.1"];

    public ConfigurationEditorService(IConfigurationRoot configurationRoot,
        IOptionsMonitor<Configuration> optionsMonitor, IAnalyticsServersInfoService analyticsServersInfoService,
        IPercoWebSdkService percoWebSdkService, IReportersFactory reportersFactory)
    {
        _configurationRoot = configurationRoot;
        _optionsMonitor = optionsMonitor;
        _analyticsServersInfoService = analyticsServersInfoService;
        _percoWebSdkService = percoWebSdkService;
        _reportersFactory = reportersFactory;
        // Set once here so the JSON written to appsettings.json is indented.
        _jsonSerializerOptions.WriteIndented = true;
    }

    /// <summary>
    /// Steps run in a fixed order: update, attribute validation, custom validation, write, reload.
    /// If update returns null, the call returns false without writing anything; the update delegate
    /// reports its own reason first.
    /// </summary>
    private async Task<bool> SaveConfigurationAsync(Func<Configuration, Configuration?> update, Func<Configuration, CancellationToken, Task<bool>> validateAsync,
        ISaveConfigurationReporter saveConfigurationReporter, CancellationToken cancellationToken)
    {
        // The wait is outside the try, so cancellation while waiting reaches the caller as an
        // exception instead of being reported.
        using (await _semaphoreSlim.UseAutoOpenSemaphoreAsync(cancellationToken))
        {
            try
            {
                var configuration = update(_optionsMonitor.CurrentValue);
                if (configuration is null)
                {
                    return false;
                }

                var results = new List<ValidationResult>();
                // With validateAllProperties left false, this overload checks only [Required]
                // property attributes and type-level validation, and it does not look inside
                // nested objects.
                if (!Validator.TryValidateObject(configuration, new ValidationContext(configuration), results))
                {
                    foreach (var result in results)
                    {
                        saveConfigurationReporter.ValidationError(result.ErrorMessage ?? string.Empty);
                    }
                    return false;
                }
                // This runs only after the attribute checks pass; the analytics server add uses it
                // to query the configured servers.
                if (!await validateAsync(configuration, cancellationToken))
                {
                    return false;
                }

                var saveResult = await _configurationRoot.SaveConfigurationAsync(configuration, "appsettings.json", _jsonSerializerOptions, cancellationToken);
                // Read back at once, so the next edit starts from this one, not from the value the
                // file watcher reloads only later.
                if (saveResult)
                {
                    _configurationRoot.Reload();
                }
                return saveResult;
            }
            catch (UnauthorizedAccessException)
            {
                saveConfigurationReporter.UnauthorizedAccess();
                return false;
            }
            catch (Exception ex)
            {
                saveConfigurationReporter.UnknowException(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Each stored pair is verified against its analytics server and against PercoWeb. A verified
    /// pair gets a plain description, and a failed pair gets a description with the reporter's last
    /// error. A pair whose checkpoint is missing is left out and queued for deletion. The result is
    /// null if any of those deletions fails.
    /// </summary>
    public async Task<ConfigurationDescription?> GetConfigurationDescriptionAsync(IRemovePairConfigurationReporter removePairConfigurationReporter, CancellationToken cancellationToken)
    {
        var analyticsServersDescriptions = new List<AnalyticsServerDescription>();
        var onDelete = new List<KeyValuePair<string, Pair>>();
        foreach (var analyticsServer in _optionsMonitor.CurrentValue.AnalyticsServers)
        {
            var pairsDescriptions = new List<PairDescription>();
            foreach (var pair in analyticsServer.Pairs)
            {
                // Each pair gets a fresh reporter context, so the last error is that pair's own
                // error.
                var reporterContext = _reportersFactory.Create<IVerifyPairConfigurationReporter, ConfigurationEditorService>();
                switch (await VerifyPairAsync(analyticsServer.Uri.Host, pair, reporterContext.Reporter, cancellationToken))
                {
                    case true:
                        pairsDescriptions.Add(pair.ToDescription());
                        break;
                    case false:
                        pairsDescriptions.Add(pair.ToDescription(reporterContext.ErrorsContainer.BuildLastError()));
                        break;
                    default:
                        onDelete.Add(new KeyValuePair<string, Pair>(analyticsServer.Uri.Host, pair));
                        break;
                }
            }
            analyticsServersDescriptions.Add(new AnalyticsServerDescription(analyticsServer.Uri, [.. pairsDescriptions]));
        }

        // DeleteBindingAsync removes every pair on a host that has the given checkpoint id. A
        // second call for the same host and checkpoint would find nothing, report PairNotFound and
        // make the whole call return null, so duplicates are dropped here.
        foreach (var pair in onDelete.DistinctBy(p => (p.Key, p.Value.VerifyPointId)))
        {
            var result = await DeleteBindingAsync(pair.Key, pair.Value.VerifyPointId, removePairConfigurationReporter, cancellationToken);
            if (!result)
            {
                // Deletions saved before the failing one stay in the file.
                return null;
            }
        }
        // This is read after the deletions and reloads, so it reflects the current saved value.
        return new ConfigurationDescription(_optionsMonitor.CurrentValue.PercoWebServer.Uri, [.. analyticsServersDescriptions]);
    }

    public async Task<Uri?> UpdatePercoWebServerAsync(PercoWebServerDetails percoWebServerDetails, ISaveConfigurationReporter saveConfigurationReporter, CancellationToken cancellationToken)
        => await SaveConfigurationAsync(c =>
        {
            // The whole PercoWebServer entry is replaced, and no custom validation runs; on
            // success the new URI is returned.
            return c with { PercoWebServer = new PercoWebServer() { Credentials = percoWebServerDetails.Credentials, Uri = percoWebServerDetails.Uri } };
        }, (c, _) => Task.FromResult(true), saveConfigurationReporter, cancellationToken) ? percoWebServerDetails.Uri : null;


    public async Task<Uri?> AddAnalyticsServerAsync(AnalyticsServerDetails analyticsServerDetails, IAddAnalyticsServerConfigurationReporter addAnalyticsServerConfigurationReporter, CancellationToken cancellationToken)
        => await SaveConfigurationAsync(c =>
        {
            var analyticsServer = new AnalyticsServer()
            {
                Credentials = analyticsServerDetails.Credentials,
                Uri = analyticsServerDetails.Uri,
                Pairs = []
            };
            // The candidate list already holds the new server, so the custom validation below
            // queries every server together with the new one.
            var analyticsServers = c.AnalyticsServers.ToList();
            analyticsServers.Add(analyticsServer);
            return c with { AnalyticsServers = analyticsServers };
        }, async (c, _) =>
        {
            var info = await _analyticsServersInfoService.GetAnalyticsServersInfoAsync(c.AnalyticsServers, addAnalyticsServerConfigurationReporter, cancellationToken);
            if (info is null)
            {
                return false;
            }
            // With a single server, none of the storage or duplicate checks run.
            if (info.Count > 1)
            {
                foreach (var item in info)
                {
                    // Example: if any server reports storage host "LOCALHOST", the match ignores
                    // case, and the call reports the server's URI and "localhost".
                    var invalidHost = _invalidHosts.FirstOrDefault(h => string.Equals(item.StorageConnectionSettings.Host, h, StringComparison.OrdinalIgnoreCase));
                    if (invalidHost is not null)
                    {
                        addAnalyticsServerConfigurationReporter.DatabaseHostInvalid(item.Uri, invalidHost);
                        return false;
                    }
                }
                // All servers must share one storage host and port: hosts A:5432 and A:5433 form
                // two groups and are rejected.
                if (info.GroupBy(r => new { r.StorageConnectionSettings.Host, r.StorageConnectionSettings.Port}).Count() > 1)
                {
                    addAnalyticsServerConfigurationReporter.DatabaseHostsIsNotTheSame();
                    return false;
                }
                // Two entries with the same ServerId are taken as one server configured twice, and
                // that id is reported.
                var existingServer = info.GroupBy(r => r.ServerId).FirstOrDefault(r => r.Count() > 1);
                if (existingServer is not null)
                {
                    addAnalyticsServerConfigurationReporter.AnalyticsServerAlreadyExist(existingServer.Key);
                    return false;
                }
            }
            return true;
        }, addAnalyticsServerConfigurationReporter, cancellationToken) ? analyticsServerDetails.Uri : null;

    public async Task<bool> DeleteAnalyticsServerAsync(string host, IRemoveAnalyticsServerConfigurationReporter removeAnalyticsServerConfigurationReporter, CancellationToken cancellationToken)
        => await SaveConfigurationAsync(c => {
            var servers = c.AnalyticsServers.ToList();
            // Exactly one server must match the host. Zero or several matches are reported as not
            // found, and nothing is written.
            if (servers.RemoveAll(r => r.Uri.Host == host) != 1)
            {
                removeAnalyticsServerConfigurationReporter.AnalyticsServerNotFound(host);
                return null;
            }
            return c with { AnalyticsServers = servers };
        }, (c, _) => Task.FromResult(true), removeAnalyticsServerConfigurationReporter, cancellationToken);

    public async Task<PairDescription?> AddBindingAsync(string host, Pair pair, IAddPairConfigurationReporter addPairConfigurationReporter, CancellationToken cancellationToken)
    {
        // Verification happens before the lock is taken. Only a true result leads to a save; false
        // returns null, and the checkpoint-missing case is reported here.
        switch (await VerifyPairAsync(host, pair, addPairConfigurationReporter, cancellationToken))
        {
            case true:
                var result = await SaveConfigurationAsync(c =>
                {
                    var servers = c.AnalyticsServers.ToList();
                    var analyticsServer = servers.FirstOrDefault(r => r.Uri.Host == host);
                    if (analyticsServer is null)
                    {
                        addPairConfigurationReporter.AnalyticsServerNotFound(host);
                        return null;
                    }
                    // The edited server is removed and added back at the end, so it moves to the
                    // last place in the saved list.
                    servers.Remove(analyticsServer);
                    var newPairs = analyticsServer.Pairs.ToList();
                    newPairs.Add(pair);
                    analyticsServer = analyticsServer with { Pairs = newPairs };
                    servers.Add(analyticsServer);
                    return c with { AnalyticsServers = servers };
                }, (c, _) => Task.FromResult(true), addPairConfigurationReporter, cancellationToken);
                return result ? pair.ToDescription() : null;
            case false:
                return null;
            default:
                addPairConfigurationReporter.VerifyPointNotFound(pair.VerifyPointId);
                return null;
        }
    }

    public async Task<PairDescription?> UpdateBindingAsync(string host, UpdatePairDetails updatePairDetails, IUpdatePairConfigurationReporter updatePairConfigurationReporter, CancellationToken cancellationToken)
    {
        // Only the new pair is verified; the old pair is only located and removed.
        switch (await VerifyPairAsync(host, updatePairDetails.NewPair, updatePairConfigurationReporter, cancellationToken))
        {
            case true:
                var result = await SaveConfigurationAsync(c =>
                {
                    var servers = c.AnalyticsServers.ToList();
                    var analyticsServer = servers.FirstOrDefault(r => r.Uri.Host == host);
                    if (analyticsServer is null)
                    {
                        updatePairConfigurationReporter.AnalyticsServerNotFound(host);
                        return null;
                    }
                    servers.Remove(analyticsServer);
                    var newPairs = analyticsServer.Pairs.ToList();
                    // The old pair is matched with the type's == operator, and exactly one stored
                    // pair must match it.
                    if (newPairs.RemoveAll(r => r == updatePairDetails.OldPair) != 1)
                    {
                        updatePairConfigurationReporter.PairNotFound(host, updatePairDetails.OldPair);
                        return null;
                    }
                    newPairs.Add(updatePairDetails.NewPair);
                    analyticsServer = analyticsServer with { Pairs = newPairs };
                    servers.Add(analyticsServer);
                    return c with { AnalyticsServers = servers };
                }, (c, _) => Task.FromResult(true), updatePairConfigurationReporter, cancellationToken);
                return result ? updatePairDetails.NewPair.ToDescription() : null;
            case false:
                return null;
            default:
                updatePairConfigurationReporter.VerifyPointNotFound(updatePairDetails.NewPair.VerifyPointId);
                return null;
        }

    }

    /// <summary>
    /// Unlike the update, this removes every pair with the checkpoint id and needs at least one
    /// match. It also runs the update inside the lock, so it is the one called for each queued
    /// deletion in GetConfigurationDescriptionAsync.
    /// </summary>
    public async Task<bool> DeleteBindingAsync(string host, uint pointId, IRemovePairConfigurationReporter removePairConfigurationReporter, CancellationToken cancellationToken)
        => await SaveConfigurationAsync(c =>
        {
            var servers = c.AnalyticsServers.ToList();
            var analyticsServer = servers.FirstOrDefault(r => r.Uri.Host == host);
            if (analyticsServer is null)
            {
                removePairConfigurationReporter.AnalyticsServerNotFound(host);
                return null;
            }
            servers.Remove(analyticsServer);
            var newPairs = analyticsServer.Pairs.ToList();
            // Matches by checkpoint id only, so pairs that share a checkpoint are removed together.
            if (newPairs.RemoveAll(r => r.VerifyPointId == pointId) == 0)
            {
               removePairConfigurationReporter.PairNotFound(host, pointId);
                return null;
            }
            analyticsServer = analyticsServer with { Pairs = newPairs };
            servers.Add(analyticsServer);
            return c with { AnalyticsServers = servers };
        }, (c, _) => Task.FromResult(true), removePairConfigurationReporter, cancellationToken);

    /// <summary>
    /// The channel is checked before the checkpoint list is loaded. An unverified channel is
    /// reported here. A null channel result or a null checkpoint list gives false without a report
    /// from this method.
    /// </summary>
    private async Task<bool?> VerifyPairAsync(string host, Pair pair,
        IVerifyPairConfigurationReporter verifyPairConfigurationReporter, CancellationToken cancellationToken)
    {
        var channelVerified = await _analyticsServersInfoService.VerifyChannelAsync(host,  pair.ChannelIndex, verifyPairConfigurationReporter, cancellationToken);
        switch (channelVerified)
        {
            case false:
                verifyPairConfigurationReporter.AnalyticsChannelNotVerified(pair.ChannelIndex);
                return false;
            case null:
                return false;
        }
        var verifyPoints = await _percoWebSdkService.GetVerifyPointsAsync(verifyPairConfigurationReporter, cancellationToken);
        if (verifyPoints is null)
        {
            return false;
        }
        // Example: for a pair with checkpoint 7 and loaded checkpoints 3 and 5, the result is
        // null, which callers treat as "checkpoint missing" and not as a failure.
        return verifyPoints.Any(r => r.Id == pair.VerifyPointId) ? true : null;
    }

    /// <summary>
    /// Disposes the semaphore that guards saves.
    /// </summary>
    public void Dispose() => _semaphoreSlim.Dispose();
}
