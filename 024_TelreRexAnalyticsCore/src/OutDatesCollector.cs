/*
 * Runs in the background and asks storage to delete records older than a retention depth. The
 * first run comes one minute after start, and later runs follow daily timer ticks. The depth is
 * read from the storage configuration at construction and again on each change, and it never drops
 * below one day. Errors are traced and the loop keeps going, except while shutdown is in progress.
 */
using System.Diagnostics;
using Microsoft.Extensions.Hosting;
using TelreRex.Analytics.Core.Configuration;
using IConfigurationProvider = TelreRex.Analytics.Core.Configuration.IConfigurationProvider;

namespace TelreRex.Analytics.Core;

public class OutDatesCollector : BackgroundService
{
    private static readonly TimeSpan Period = TimeSpan.FromDays(1);
    private static readonly TimeSpan OffsetTime = TimeSpan.FromMinutes(1);
    
    private readonly IStorageService _storageService;
    private readonly IConfigurationProvider _configProvider;
    private readonly PeriodicTimer _periodicTimer;
    
    /// <summary>
    /// Retention depth passed to storage. It is written by the configuration change handler and
    /// read by the cleanup loop.
    /// </summary>
    private TimeSpan _deep;

    public OutDatesCollector(IStorageService storageService, IConfigurationProvider configProvider)
    {
        _storageService = storageService;
        _configProvider = configProvider;
        
        OnConfigurationChanged(_configProvider.Storage);
        _configProvider.StorageChanged += OnConfigurationChanged;
        
        _periodicTimer = new PeriodicTimer(Period);
    }

    private void OnConfigurationChanged(StorageConfiguration config)
    {
        var storageConfig = config.Store;
        // Clamps the depth to at least Period. A configured 6 hours becomes 1 day, while 30 days
        // stays 30 days.
        _deep = storageConfig.Depth > Period ? storageConfig.Depth : Period;
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // RunAsync is started without awaiting it, so host startup does not wait. Its completion,
        // and any exception it ends with, are not observed through ExecuteAsync.
        _ = RunAsync(stoppingToken);
        return Task.CompletedTask;
    }

    private async Task RunAsync(CancellationToken cancellationToken)
    {
        // The timer was created in the constructor, so the second cleanup comes about one day
        // after construction, not one day after this first run.
        await Task.Delay(OffsetTime, cancellationToken);
        do
        {
            try
            {
                await _storageService.CollectOutDateRecordsAsync(_deep, cancellationToken);
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                Trace.TraceError($"Out-of-date records cleanup failed: {ex}");
            }
        } while (await _periodicTimer.WaitForNextTickAsync(cancellationToken));
    }

    public override void Dispose()
    {
        // Unsubscribing stops the provider from calling into a disposed collector.
        _configProvider.StorageChanged -= OnConfigurationChanged;
        _periodicTimer.Dispose();
        base.Dispose();
    }
}
