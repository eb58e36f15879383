/*
 * Hosted background service that mirrors the entity catalog locally. It runs one full sync at
 * startup, connects the real-time handler, starts a loop that repeats the full sync every 24
 * hours, and waits for the host's stop signal before disconnecting. Each full sync takes a global
 * distributed lock, and the handler ignores notifications while a periodic sync runs.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelreRex.EntityCatalog.SDK;
using TelreRex.EntityCatalog.SDK.SignalR;

namespace TelreRex.Analytics.Core.Services.SynchronizationCatalog;

public class SynchronizerService : BackgroundService
{
    private readonly PersonSynchronizer _personSync;
    private readonly AutoSynchronizer _autoCarSync;
    private readonly RealTimeSyncHandler _realTimeSync;
    private readonly GroupSynchronizer _groupSync;
    private readonly ILogger<SynchronizerService> _logger;
    private readonly IStorageDistributedLockProvider _lockProvider;

    private const string FullSyncLockName = "CatalogSync_FullSync_Global";
    private static readonly TimeSpan PeriodicFullSyncInterval = TimeSpan.FromHours(24);
    private static readonly TimeSpan LockAcquisitionTimeout = TimeSpan.FromSeconds(10);

    public SynchronizerService(
        IEntityCatalogClient catalogClient,
        ISignalRNotificationsClient catalogNotificationsClient,
        IPersonManagementService personManagementService,
        ILicensePlateRepository licensePlateRepository,
        IStorageDistributedLockProvider lockProvider,
        ILogger<SynchronizerService> logger
        )
    {
        _logger = logger;
        _lockProvider = lockProvider;
        // The handler receives these same synchronizer instances, so live changes and full syncs
        // write through the same objects.
        _groupSync = new(catalogClient, licensePlateRepository, personManagementService, logger);
        _personSync = new(catalogClient, personManagementService, licensePlateRepository, logger);
        _autoCarSync = new(catalogClient, licensePlateRepository, logger);
        _realTimeSync = new(catalogNotificationsClient, _personSync, _autoCarSync, _groupSync, lockProvider, logger);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("Catalog Synchronizer service starting");

        try
        {
            await PerformFullSyncWithGlobalLockAsync(stoppingToken);
        }
        catch (Exception ex)
        {
            // A failed startup sync is only logged; real-time sync still starts.
            _logger.LogWarning(ex, "Firt time synchronization failed");
        }

        try
        {
            await _realTimeSync.ConnectAsync(stoppingToken);

            // The returned task completes once the async lambda first awaits, so the loop runs
            // unobserved in the background and its failures are not seen here.
            await Task.Factory.StartNew(async () => await PeriodicFullSyncLoopAsync(PeriodicFullSyncInterval, stoppingToken)
                , TaskCreationOptions.LongRunning);

            // Completes when stoppingToken is cancelled, keeping ExecuteAsync alive until
            // shutdown; completion is normal, so the cancellation catch below covers cancellation
            // raised by ConnectAsync.
            var tcs = new TaskCompletionSource<bool>();

            var registration = stoppingToken.Register(() => tcs.TrySetResult(true));

            try
            {
                await tcs.Task;
            }
            finally
            {
                await registration.DisposeAsync();
            }
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("Catalog Synchronizer service stopped by cancellation request");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Critical error in Catalog Synchronizer service");
        }
        finally
        {
            // None is passed so stopping the client is not cut short by the already cancelled
            // stopping token.
            await _realTimeSync.DisconnectAsync(CancellationToken.None);
        }

        _logger.LogInformation("Catalog Synchronizer service stopped");
    }

    private async Task PerformFullSyncWithGlobalLockAsync(CancellationToken cancellationToken)
    {
        await using var globalLock = await _lockProvider.TryAcquireAsync(FullSyncLockName, LockAcquisitionTimeout, cancellationToken);

        if (globalLock is null)
        {
            _logger.LogWarning("Another instance is performing full sync. Skipping");
            return;
        }

        _logger.LogInformation("Starting full catalog sync");

        // Groups, then persons, then autos; an exception in one skips the later ones and
        // propagates to the caller.
        await _groupSync.SyncAsync(cancellationToken);
        await _personSync.SyncAsync(cancellationToken);
        await _autoCarSync.SyncAsync(cancellationToken);
    }

    private async Task PeriodicFullSyncLoopAsync(TimeSpan period, CancellationToken cancellationToken)
    {
        using var timer = new PeriodicTimer(period);

        // The first tick comes a full period after start, since startup already synced;
        // cancellation during the wait throws from WaitForNextTickAsync, outside the try, and ends
        // the loop.
        while (await timer.WaitForNextTickAsync(cancellationToken))
        {
            // Notifications arriving during the sync are dropped, even when the sync is skipped
            // because another holder has the lock.
            _realTimeSync.SetIgnoreNotification(true);
            try
            {
                await PerformFullSyncWithGlobalLockAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Periodic full sync failed");
            }
            finally
            {
                _realTimeSync.SetIgnoreNotification(false);
            }
        }
    }
}
