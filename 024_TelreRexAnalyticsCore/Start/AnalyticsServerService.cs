using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Host;

/// <summary>
/// Runs the analytics server while the host runs: it loads the channel configuration, starts one
/// pipeline per channel that the licence allows and stops them all with the host.
/// </summary>
public sealed class AnalyticsServerService : BackgroundService
{
    private readonly AnalyticsServer _server;
    private readonly IConfigurationManager _configurationManager;
    private readonly ILogger<AnalyticsServerService> _logger;

    public AnalyticsServerService(AnalyticsServer server, IConfigurationManager configurationManager,
        ILogger<AnalyticsServerService> logger)
    {
        _server = server;
        _configurationManager = configurationManager;
        _logger = logger;
        _server.Inited += s => _logger.LogInformation("Channels running: {Count}.", s.ActiveChannels);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The server starts on the empty configuration and takes the loaded one as a change, so
        // each channel gets one pipeline.
        var run = _server.RunAsync();
        _configurationManager.TryLoad();
        var license = _configurationManager.ServerInformation;
        _logger.LogInformation("Licence {Type} of server {Id}: {Channels} channels, expires {Expires}.",
            license.Type, license.ServerID, license.MaxChannelsCount, license.ExpiresAt?.ToString("u") ?? "never");
        if (license.ExpiresAt <= DateTime.Now)
            _logger.LogWarning("No valid licence: the channels process no frame.");

        await Task.WhenAny(run, Task.Delay(Timeout.Infinite, stoppingToken)).ConfigureAwait(false);
    }

    public override void Dispose()
    {
        _server.Dispose();
        base.Dispose();
    }
}
