/*
 * Keeps local catalog copies current from live change notifications. The constructor hooks one
 * handler onto fifteen client events (five entity kinds, each created, updated and deleted), and
 * DisposeAsync unhooks them before stopping the client. ConnectAsync sets the lifetime token that
 * the handler passes on; before it runs, calls fall back to an uncancellable token. Each
 * notification is routed by its type and event pair to the matching synchronizer under a
 * distributed lock per entity type, and is dropped while the flag set by SetIgnoreNotification is
 * on.
 */
using Microsoft.Extensions.Logging;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.SignalR;

namespace TelreRex.Analytics.Core.Services.SynchronizationCatalog;

internal class RealTimeSyncHandler : IAsyncDisposable
{
    private const string NotificationLockName = "NotificationSync";
    private readonly Lock _lock = new();
    /// <summary>
    /// Read without the lock on every notification; volatile makes a write from
    /// SetIgnoreNotification visible to the handler threads.
    /// </summary>
    private volatile bool _ignoreNotifications;

    /// <summary>
    /// Used as the lock wait timeout in HandleNotification.
    /// </summary>
    private static readonly TimeSpan MinSyncInterval = TimeSpan.FromMilliseconds(500);

    private readonly ISignalRNotificationsClient _client;
    private readonly PersonSynchronizer _personSync;
    private readonly AutoSynchronizer _autoSync;
    private readonly GroupSynchronizer _groupSync;
    private readonly IStorageDistributedLockProvider _lockProvider;
    private readonly ILogger _logger;

    /// <summary>
    /// Linked to the token given to ConnectAsync, so cancelling that token also cancels this one;
    /// null until ConnectAsync runs.
    /// </summary>
    private CancellationTokenSource? _lifeTime;

    public RealTimeSyncHandler(ISignalRNotificationsClient client, PersonSynchronizer personSync, AutoSynchronizer autoSync, GroupSynchronizer groupSync, IStorageDistributedLockProvider lockProvider, ILogger logger)
    {
        _client = client;
        _personSync = personSync;
        _autoSync = autoSync;
        _groupSync = groupSync;
        _lockProvider = lockProvider;
        _logger = logger;

        _client.PersonCreated += HandleNotification;
        _client.PersonUpdated += HandleNotification;
        _client.PersonDeleted += HandleNotification;

        _client.AutoColorCreated += HandleNotification;
        _client.AutoColorUpdated += HandleNotification;
        _client.AutoColorDeleted += HandleNotification;

        _client.AutoModelCreated += HandleNotification;
        _client.AutoModelUpdated += HandleNotification;
        _client.AutoModelDeleted += HandleNotification;

        _client.AutoCreated += HandleNotification;
        _client.AutoUpdated += HandleNotification;
        _client.AutoDeleted += HandleNotification;

        _client.GroupCreated += HandleNotification;
        _client.GroupUpdated += HandleNotification;
        _client.GroupDeleted += HandleNotification;
    }

    public async ValueTask DisposeAsync()
    {
        _client.PersonCreated -= HandleNotification;
        _client.PersonUpdated -= HandleNotification;
        _client.PersonDeleted -= HandleNotification;

        _client.AutoColorCreated -= HandleNotification;
        _client.AutoColorUpdated -= HandleNotification;
        _client.AutoColorDeleted -= HandleNotification;

        _client.AutoModelCreated -= HandleNotification;
        _client.AutoModelUpdated -= HandleNotification;
        _client.AutoModelDeleted -= HandleNotification;

        _client.AutoCreated -= HandleNotification;
        _client.AutoUpdated -= HandleNotification;
        _client.AutoDeleted -= HandleNotification;

        _client.GroupCreated -= HandleNotification;
        _client.GroupUpdated -= HandleNotification;
        _client.GroupDeleted -= HandleNotification;

        // Uses the lifetime token when connected and None otherwise; the source is disposed only
        // after the stop call returns.
        await DisconnectAsync(_lifeTime?.Token ?? CancellationToken.None);

        _lifeTime?.Dispose();
    }

    public async Task ConnectAsync(CancellationToken token)
    {
        _lifeTime = CancellationTokenSource.CreateLinkedTokenSource(token);

        await _client.StartAsync(_lifeTime.Token);
    }

    public async Task DisconnectAsync(CancellationToken ct)
    {
        await _client.StopAsync(ct);
    }

    private async Task HandleNotification(ISignalRNotificationsClient _, EntityCatalogChangeNotification notification)
    {
        // Checked only on entry, so a notification already past this point finishes even if the
        // flag is set afterwards.
        if (_ignoreNotifications)
            return;

        // The lock name includes the entity type, e.g. "NotificationSync_person", so notifications
        // of one type run one at a time across everything sharing the lock provider, while
        // different types can proceed in parallel; the lock is released when the handle is
        // disposed at method exit.
        await using var lockHandle = await _lockProvider.TryAcquireAsync($"{NotificationLockName}_{notification.Type}", MinSyncInterval, _lifeTime?.Token ?? CancellationToken.None);

        // A null handle means the lock was not obtained within the timeout, and the notification
        // is dropped without a retry.
        if (lockHandle is null)
        {
            // The logged name omits the entity type suffix.
            _logger.LogWarning("Could not acquire lock {LockName}, skipping", NotificationLockName);
            return;
        }

        // Lock acquisition sits outside this try, so exceptions from it reach the client's event
        // invocation instead of this log.
        try
        {
            var token = _lifeTime?.Token ?? CancellationToken.None;

            // Created and updated cases need a non-null payload; if it is null, or the pair is
            // unknown, no case matches and the notification is ignored without logging. Deleted
            // cases need only the Id.
            switch (notification.Type, notification.Event)
            {
                case ("group", "created") when notification.Group != null:
                    await _groupSync.InsertGroupAsync(notification.Group, token);
                    break;
                case ("group", "updated") when notification.GroupChanges != null:
                    await _groupSync.UpdateGroupAsync(notification.Id, notification.GroupChanges, token);
                    break;
                case ("group", "deleted"):
                    await _groupSync.DeleteGroupAsync(notification.Id, token);
                    break;

                case ("person", "created") when notification.Person != null:
                    await _personSync.InsertPersonAsync(notification.Person, token);
                    break;
                case ("person", "updated") when notification.PersonChanges != null:
                    await _personSync.UpdatePersonAsync(notification.Id, notification.PersonChanges, token);
                    break;
                case ("person", "deleted"):
                    await _personSync.DeletePersonAsync(notification.Id, token);
                    break;

                case ("auto_color", "created") when notification.AutoColor != null:
                    await _autoSync.InsertAutoColorAsync(notification.AutoColor, token);
                    break;
                case ("auto_color", "updated") when notification.AutoColorChanges != null:
                    await _autoSync.UpdateAutoColorAsync(notification.Id, notification.AutoColorChanges, token);
                    break;
                case ("auto_color", "deleted"):
                    await _autoSync.DeleteAutoColorAsync(notification.Id, token);
                    break;

                case ("auto_model", "created") when notification.AutoModel != null:
                    await _autoSync.InsertAutoModelAsync(notification.AutoModel, token);
                    break;
                case ("auto_model", "updated") when notification.AutoModelChanges != null:
                    await _autoSync.UpdateAutoModelAsync(notification.Id, notification.AutoModelChanges, token);
                    break;
                case ("auto_model", "deleted"):
                    await _autoSync.DeleteAutoModelAsync(notification.Id, token);
                    break;

                case ("auto", "created") when notification.Auto != null:
                    await _autoSync.InsertAutoAsync(notification.Auto, token);
                    break;
                case ("auto", "updated") when notification.AutoChanges != null:
                    await _autoSync.UpdateAutoAsync(notification.Id, notification.AutoChanges, token);
                    break;
                case ("auto", "deleted"):
                    await _autoSync.DeleteAutoAsync(notification.Id, token);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so one bad notification does not stop later ones.
            _logger.LogError(ex, "Failed processing real-time notification for {Type} {Event}", notification.Type, notification.Event);
        }
    }

    public void SetIgnoreNotification(bool value)
    {
        // The lock serializes writers only; readers in HandleNotification see the value through
        // the volatile field.
        using (_lock.EnterScope())
        {
            _ignoreNotifications = value;
        }
    }
}
