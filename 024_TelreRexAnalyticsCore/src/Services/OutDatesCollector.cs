/*
 * Background service that asks the storage service to delete out-of-date records, first one minute
 * after start and then once a day. The retention depth comes from the storage configuration in the
 * constructor and is refreshed on each StorageChanged event, with one day as its lower bound.
 * Dispose unsubscribes from the event and disposes the timer.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core.Services;

public class OutDatesCollector : BackgroundService
{
    private readonly IStorageService _storageService;
    private readonly IConfigurationProvider _configProvider;
    private readonly PeriodicTimer _periodicTimer;
    private readonly ILogger<OutDatesCollector> _logger;

    private static readonly TimeSpan Period = TimeSpan.FromDays(1);
    private static readonly TimeSpan OffsetTime = TimeSpan.FromMinutes(1);
    private TimeSpan _deep;

    public OutDatesCollector(IStorageService storageService, IConfigurationProvider configProvider, ILogger<OutDatesCollector> logger)
    {
        _storageService = storageService;
        _logger = logger;
        _configProvider = configProvider;
        OnConfigurationChanged(_configProvider.Storage);
        _configProvider.StorageChanged += OnConfigurationChanged;
        _periodicTimer = new PeriodicTimer(Period);
    }

    private void OnConfigurationChanged(StorageConfiguration config)
    {
        StorageStoreConfiguration storeSetting = config.Store;
        var period = Period;

        // Example: a configured depth of 12 hours becomes 1 day, while 30 days stays 30 days.
        var deep = storeSetting.Depth > period
            ? storeSetting.Depth
            : period;

        _deep = deep;
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Returned without awaiting, so host startup is not held up; a failed cleanup is logged
        // and the next one still runs a day later.
        return RunAsync(stoppingToken);
    }

    private async Task RunAsync(CancellationToken cancellationToken)
    {
        await Task.Delay(OffsetTime, cancellationToken);
        // The do-while runs the first cleanup before any wait. WaitForNextTickAsync then returns
        // false once the timer is disposed, or throws on cancellation, and either ends the loop.
        do
        {
            // Errors are logged and the loop continues. Once cancellation is requested, the
            // exception propagates and ends the run.
            try
            {
                await _storageService.CollectOutDateRecordsAsync(_deep, cancellationToken);
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                _logger.LogError(ex, "Out-of-date records cleanup failed");
            }
        } while (await _periodicTimer.WaitForNextTickAsync(cancellationToken));
    }

    public override void Dispose()
    {
        _configProvider.StorageChanged -= OnConfigurationChanged;
        _periodicTimer.Dispose();
        base.Dispose();
    }
}
