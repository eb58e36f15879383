/*
 * Keeps the live list of archive playback processings across several servers, with one archive
 * subscription per server. Channels are grouped by server, and each server's subscription gets its
 * own TasksQueue, so connect, enable, disable and dispose calls for one server run in order. The
 * public methods rebuild and publish the channel list at once and return without waiting, while
 * the server work runs later in that queue. Errors from the queued work are stored on each
 * processing's ArchiveOperationErrors and are not thrown to the caller. EndOfRecording is raised
 * when every listed processing reports it is stopped.
 */
using System.Collections.Concurrent;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Exceptions;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

public class ArchiveVideoProcessingCollection : IVideoProcessingCollection<ArchiveProcessing>, IDisposableAsync
{
    public event EventHandler? ChannelsChanged;

    public event EventHandler<ArchiveProcessing>? ProcessingRecreated;

    public event EventHandler<IArchiveInteraction>? SubscriptionAdded;

    public event EventHandler<IArchiveInteraction>? SubscriptionRemoved;

    public event EventHandler? EndOfRecording;

    /// <summary>
    /// Wraps the raise of ChannelsChanged; ReconnectChannels holds its Suspend scope around its two
    /// SetEnabledChannels passes.
    /// </summary>
    private readonly SuspendableAction _channelsChanged;

    private readonly object _syncRoot = new();

    /// <summary>
    /// Always replaced with a new list and never changed in place, so a reference read under the
    /// lock is a stable snapshot.
    /// </summary>
    private IReadOnlyList<ArchiveProcessing> _archiveChannels = Array.Empty<ArchiveProcessing>();

    /// <summary>
    /// Entries are added only in AddNewServerWithChannels, and the indexer lookups elsewhere depend
    /// on the subscription having been created there.
    /// </summary>
    private readonly ConcurrentDictionary<IArchiveInteraction, TasksQueue> _archiveTasksQueues
        = new();

    /// <summary>
    /// Lets a repeated DisposeAsync return at once.
    /// </summary>
    private volatile bool _disposed;

    public ArchiveVideoProcessingCollection(
        IBackupChannelService backupChannelService,
        IServerProvider serverProvider)
    {
        this.BackupChannelService = backupChannelService;
        this.ServerProvider = serverProvider;
        
        _channelsChanged = new(() => ChannelsChanged?.Invoke(this, EventArgs.Empty));
    }

    public IReadOnlyList<ArchiveProcessing> GetChannels()
    {
        lock (_syncRoot)
        {
            return _archiveChannels;
        }
    }

    public bool IsEmpty
    {
        get
        {
            lock (_syncRoot)
            {
                return _archiveChannels.Count == 0;
            }
        }
    }

    private void SetChannels(IReadOnlyList<ArchiveProcessing> channels)
    {
        lock (_syncRoot)
        {
            _archiveChannels = channels;
        }

        // Raised outside the lock, so handlers that call GetChannels do not run while the lock is
        // held.
        _channelsChanged.Invoke();
    }

    private IBackupChannelService BackupChannelService { get; }

    private IServerProvider ServerProvider { get; }

    public async Task DisposeAsync()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        
        var channels = GetChannels();
        // Deferred query over the captured snapshot, so it still yields the old subscriptions
        // after SetChannels empties the collection below.
        var servers = channels.Select(channel => channel.Subscription).Distinct();

        // Processings are disposed, and their EndOfRecording handlers detached, before their
        // subscriptions are disposed in the loop.
        await Task.WhenAll(channels.Select(DisposeProcessingAsync)).ConfigureAwait(false);
        SetChannels(Array.Empty<ArchiveProcessing>());

        foreach (var server in servers)
        {
            server.Disconnected -= Subscription_Disconnected;
            SubscriptionRemoved?.Invoke(this, server);
            server.Dispose();
        }
    }

    /// <summary>
    /// set enabled channels for watch on loading server. If channel not fount on current in play subscriptions -
    /// after success connect? start watching
    /// </summary>
    /// <param name="channels"></param>
    /// <param name="onVideoProcessingConnected"></param>
    public void SetEnabledChannels(
        IReadOnlyList<IServerChannel> channels,
        Action<ArchiveProcessing> onVideoProcessingConnected)
    {
        CheckDisposed();
        // Each server group either reuses the subscription of a current processing on that server
        // or gets a new subscription. Servers left with no requested channels are torn down, and
        // the assembled list replaces the current one.
        var channelsSplitByServers = SplitChannelsByServers(channels);
        var oldChannels = GetChannels();
        
        var oldServers = oldChannels.Select(channel => channel.Subscription).Distinct();
        var newServers = channelsSplitByServers.Keys.Distinct();
        // Matched by Marker rather than by reference; the query is deferred and is only enumerated
        // in the loop below.
        var disconnectedServers = oldServers.Where(
            oldServer => newServers.All(
                newServer => oldServer.Marker != newServer.Marker));
        
        List<ArchiveProcessing> newPlayerChannels = new();
        
        // New-server queue work awaits this task before enabling channels. It is completed only
        // after the callback loop, so no processing on a new server is started before the caller
        // has seen it.
        var syncConnect = new TaskCompletionSource<bool>();
        
        foreach (var (server, serverChannels) in channelsSplitByServers)
        {
            // Safe because GroupBy never yields an empty group.
            var firstChannel = serverChannels.First();
            var playerSub = oldChannels.FirstOrDefault(channelSub => channelSub.ServerMatch(firstChannel))?.Subscription;

            var newChannels = playerSub is not null
                ? SetEnabledChannelsOnServer(playerSub, serverChannels, oldChannels)
                : AddNewServerWithChannels(server, serverChannels, syncConnect.Task);

            newPlayerChannels.AddRange(newChannels);
        }

        foreach (var disconnectedServer in disconnectedServers)
        {
            // An empty channel list makes every processing on this server count as disabled, so it
            // is disposed in the queue; the returned empty list is not needed.
            SetEnabledChannelsOnServer(disconnectedServer, Array.Empty<IServerChannel>(), oldChannels);
            disconnectedServer.Disconnected -= Subscription_Disconnected;
            SubscriptionRemoved?.Invoke(this, disconnectedServer);
            disconnectedServer.Dispose();
        }
        
        foreach (var channel in newPlayerChannels)
        {
            // Kept processings are the same instances taken from oldChannels, so only newly
            // created ones reach the callback.
            if (!oldChannels.Contains(channel))
            {
                onVideoProcessingConnected(channel);
            }
        }
        
        syncConnect.SetResult(true);
        SetChannels(newPlayerChannels);
    }

    public ArchiveProcessing AddChannel(IServerChannel channel)
    {
        CheckDisposed();
        
        var oldChannels = GetChannels();
        var newChannels = new List<ArchiveProcessing>(oldChannels);
        
        // Matching is by channel Marker; a channel already in the list throws instead of being
        // added twice.
        if (oldChannels.Any(processing => processing.ChannelMatch(channel.Marker)))
        {
            throw new ArgumentException($"Archive channel {channel.ChannelID} already enabled.");
        }

        var alreadyConnectedChannel = oldChannels.FirstOrDefault(
            channelSub => channelSub.ServerMatch(channel));

        ArchiveProcessing addedChannel;
        
        if (alreadyConnectedChannel?.Subscription is not null)
        {
            addedChannel = AddChannelToExistingServer(channel, alreadyConnectedChannel.Subscription);
            newChannels.Add(addedChannel);
        }
        else
        {
            var enabledChannels = AddNewServerWithChannels(
                channel.Server, new[] { channel });

            newChannels.AddRange(enabledChannels);
            // When CreateSubscription throws, AddNewServerWithChannels returns an empty list, and
            // this index then throws ArgumentOutOfRangeException.
            addedChannel = enabledChannels[0];
        }

        SetChannels(newChannels);
        return addedChannel;
    }

    public Task RemoveChannelAsync(IServerChannel channel)
    {
        CheckDisposed();
        
        var playerChannels = GetChannels();
        
        List<ArchiveProcessing> newPlayerChannels = new(playerChannels);
        
        var removingSubscription =
            playerChannels.SingleOrDefault(playerChannel => playerChannel.ChannelMatch(channel.Marker));
        
        if (removingSubscription is null)
        {
            throw new ArgumentException($"Archive channel {channel.ChannelID} not exists.");
        }

        newPlayerChannels.Remove(removingSubscription);

        // Computed from the list without the removed channel: true when no other processing uses
        // the same subscription, so the subscription is disposed after the disable.
        bool isServerDisconnected = newPlayerChannels.All(
            processing => !processing.ServerMatch(removingSubscription.Subscription));

        // The list is updated at once, but dispose and disable wait their turn in this server's
        // queue. The returned task completes when that work ends, and failures are recorded on the
        // processing rather than faulting the task.
        var disableChannelTask = _archiveTasksQueues[removingSubscription.Subscription].Enqueue(async () =>
        {
            try
            {
                await DisposeProcessingAsync(removingSubscription).ConfigureAwait(false);
                await removingSubscription.Subscription.DisableChannelAsync(channel.ChannelID, CancellationToken.None)
                    .ConfigureAwait(false);
                if (isServerDisconnected)
                {
                    removingSubscription.Subscription.Disconnected -= Subscription_Disconnected;
                    SubscriptionRemoved?.Invoke(this, removingSubscription.Subscription);
                    removingSubscription.Subscription.Dispose();
                }
            }
            catch (OperationCanceledException ex)
            {
                removingSubscription.ArchiveOperationErrors.AddDisableChannelError(ex);
            }
            catch (Exception ex)
            {
                removingSubscription.ArchiveOperationErrors.AddDisableChannelError(ex);
            }
        });
        SetChannels(newPlayerChannels);
        return disableChannelTask;
    }

    /// <summary>
    /// Recreates processings in two passes. For example, with A and B on server S and B to
    /// reconnect: pass one keeps only A, which disposes B's processing; pass two requests A and B
    /// again, so B gets a new processing that the callback collects. If every channel of a server
    /// is reconnected, pass one disposes its subscription and pass two creates a new one.
    /// </summary>
    public void ReconnectChannels(IReadOnlyList<IServerChannel> channelsToReconnect)
    {
        if (channelsToReconnect.Count == 0)
        {
            return;
        }
        
        var oldSetProcessors = GetChannels();
        var reconnectingProcessings = oldSetProcessors.Where(processing => channelsToReconnect.Contains(processing.Channel));
        
        var newChannelsToConnect = oldSetProcessors.Where(processing => reconnectingProcessings.Contains(processing) is false)
            .Select(processing => processing.Channel)
            .ToList();
        List<ArchiveProcessing> reconnectedProcessing = new();
        
        using (_channelsChanged.Suspend())
        {
            SetEnabledChannels(newChannelsToConnect, _ => { });
            var allOldChannels = oldSetProcessors.Select(processing => processing.Channel).ToList();
            SetEnabledChannels(allOldChannels, processing => reconnectedProcessing.Add(processing));
        }
        
        // Raised after the suspension scope ends, once the final list is in place.
        foreach (var processing in reconnectedProcessing)
        {
            ProcessingRecreated?.Invoke(this, processing);
        }
    }

    private void CheckDisposed()
    {
    }
    
    private IReadOnlyList<ArchiveProcessing> SetEnabledChannelsOnServer(
        IArchiveInteraction subscription,
        IReadOnlyList<IServerChannel> channels,
        IReadOnlyList<ArchiveProcessing> existChannels)
    {
        // Example: current A and B on S, requested B and C. C is new, B is kept, and A is
        // disabled; the method returns [C, B] at once, while the queue disposes A, sends [C, B] to
        // the server and starts C.
        var newChannelsForConnection = channels
            .Where(channel => existChannels.All(processing => !processing.ChannelMatch(channel.Marker)));
        var existingChannels = existChannels
            .Where(processing => channels.Any(channel => processing.ChannelMatch(channel.Marker)));
        // Only processings on this subscription are disabled; the other two filters match by
        // Marker across the whole current list.
        var disabledProcessorsOnCurrentServer = existChannels.Where(
                processing => processing.ServerMatch(subscription)
                              && channels.All(channel => !processing.ChannelMatch(channel.Marker)))
            .ToList();
        var newProcessors = newChannelsForConnection
            .Select(channel => (
                Channel: channel,
                Processing: CreateProcessing(subscription, channel)))
            .ToList();
        
        var newChannelsForEnable = newProcessors.Select(item => item.Processing).ToList();
        var allChannelsForEnable = newChannelsForEnable.Concat(existingChannels).ToList();

        _archiveTasksQueues[subscription].Enqueue(() => ProcessServerRequestAsync(subscription,
            disabledProcessorsOnCurrentServer,
            allChannelsForEnable,
            newChannelsForEnable));
        return allChannelsForEnable;
    }

    /// <summary>
    /// Disposes the disabled processings first, then waits for syncTask, then sends the full list
    /// with a timeout. Only the new processings are started on success or marked with an error on
    /// failure; kept ones are left alone. Exceptions from disposal or syncTask happen outside the
    /// try and reach the queue.
    /// </summary>
    private async Task ProcessServerRequestAsync(
        IArchiveInteraction subscription,
        IReadOnlyList<ArchiveProcessing> disabledChannel,
        IReadOnlyList<ArchiveProcessing> allChannelsForEnable,
        IReadOnlyList<ArchiveProcessing> newChannelsForEnable,
        Task? syncTask = null)
    {
        await Task.WhenAll(disabledChannel.Select(DisposeProcessingAsync)).ConfigureAwait(false);

        if (syncTask is not null)
        {
            await syncTask;
        }
        
        try
        {
            // A timeout cancels the call, and the resulting OperationCanceledException is caught
            // below like any other failure.
            using (var cts = new CancellationTokenSource(Timeouts.PlayerOperationsTimeout))
            {
                await SetEnabledChannelsOnServerAsync(subscription, allChannelsForEnable, cts.Token)
                    .ConfigureAwait(false);
            }
            
            foreach (var processing in newChannelsForEnable)
            {
                processing.ArchiveOperationErrors.ClearEnableChannelError();
                processing.Start();
            }
        }
        catch (Exception ex)
        {
            foreach (var processing in newChannelsForEnable)
            {
                processing.ArchiveOperationErrors.AddEnableChannelError(ex);
            }
        }
    }

    private Task SetEnabledChannelsOnServerAsync(
        IArchiveInteraction subscription,
        IReadOnlyList<IVideoProcessing> channels,
        CancellationToken cancellationToken)
    {
        var enabledChannels = channels.Select(p => p.Channel.ChannelID).ToList();
        // With no channels left, the server is not called at all, so an empty enable list is never
        // sent.
        if (enabledChannels.Count == 0)
        {
            return Task.CompletedTask;
        }

        return subscription.SetEnabledChannelsListAsync(enabledChannels, cancellationToken);
    }

    /// <summary>
    /// Returns the processing at once; it is started only after the queued EnableChannelAsync
    /// succeeds, otherwise the error is stored on it.
    /// </summary>
    private ArchiveProcessing AddChannelToExistingServer(
        IServerChannel channel, IArchiveInteraction subscription)
    {
        var queue = _archiveTasksQueues[subscription];
        var pl = CreateProcessing(subscription, channel);

        queue.Enqueue(async () =>
        {
            try
            {
                using (var cts = new CancellationTokenSource(Timeouts.PlayerOperationsTimeout))
                {
                    await subscription.EnableChannelAsync(channel.ChannelID, cts.Token).ConfigureAwait(false);
                }
                pl.ArchiveOperationErrors.ClearEnableChannelError();
                pl.Start();
            }
            catch (Exception ex)
            {
                pl.ArchiveOperationErrors.AddEnableChannelError(ex);
            }
        });
        return pl;
    }

    private IReadOnlyList<ArchiveProcessing> AddNewServerWithChannels(
        IServer server, IReadOnlyList<IServerChannel> channels, Task? syncTask = null)
    {
        IArchiveInteraction subscription;
        try
        {
            subscription = server.Archive.CreateSubscription(BackupChannelService, ServerProvider, false);
        }
        catch (Exception)
        {
            // A failed subscription creation skips the whole server: no processings are created
            // and no queue is added.
            return [];
        }
        
        // Keeps an existing queue if this subscription is already a key.
        var queue = _archiveTasksQueues.AddOrUpdate(subscription,
            addValue: new TasksQueue(),
            updateValueFactory: (interaction, queue) => queue);
        
        subscription.Disconnected += Subscription_Disconnected;
        var newChannelsForEnable = channels.Select(
            channel => CreateProcessing(subscription, channel)).ToList();

        queue.Enqueue(async () =>
        {
            try
            {
                using (var cts = new CancellationTokenSource(Timeouts.ConnectTimeout))
                {
                    await ConnectToNewServerArchiveAsync(subscription, cts.Token).ConfigureAwait(false);
                } 
                // SubscriptionAdded follows only a successful connect, while SubscriptionRemoved
                // is raised on every teardown.
                SubscriptionAdded?.Invoke(this, subscription);
            }
            catch (Exception ex)
            {
                foreach (var processing in newChannelsForEnable)
                {
                    processing.OnConnectionFail(ex);
                }
            }

            // Runs even after a failed connect, so the enable step still takes place and records
            // its own error on failure.
            await ProcessServerRequestAsync(
                    subscription, Array.Empty<ArchiveProcessing>(), newChannelsForEnable, newChannelsForEnable, syncTask)
                .ConfigureAwait(false);
        });

        return newChannelsForEnable;
    }
    
    private static async Task ConnectToNewServerArchiveAsync(
        IArchiveInteraction server, CancellationToken cancellationToken)
    {
        var connectionInfo = new ArchiveConnectionInfo(ConnectionReportFactory.Instance);
        var connectionResult = await server.ConnectAsync(connectionInfo, cancellationToken)
            .ConfigureAwait(false);
        // A failed result disposes the subscription and throws, carrying the result; the queued
        // caller turns this into OnConnectionFail for each processing.
        if (connectionResult.IsSuccess is false)
        {
            server.Dispose();
            throw new PlayerConnectException(server.Marker, $"Archive connection failed! {connectionResult.GetType()}",
                connectionResult);
        }
    }
    
    private void Subscription_Disconnected(object? sender, EventArgs e)
    {
        // A lost connection is handled like a processing ending: it re-checks whether every
        // processing is stopped.
        ProcessingOnEndOfRecording(sender, e);
    }

    private static IReadOnlyDictionary<IServer, IReadOnlyList<IServerChannel>> SplitChannelsByServers(
        IReadOnlyList<IServerChannel> channels)
    {
        // Groups by IServer equality, so one key per distinct server object.
        return channels.GroupBy(x => x.Server)
            .ToDictionary(
                x => x.Key,
                x => (IReadOnlyList<IServerChannel>)x.ToArray());
    }

    private ArchiveProcessing CreateProcessing(
        IArchiveInteraction subscription, IServerChannel channel)
    {
        var processing = new ArchiveProcessing(subscription, channel);
        processing.EndOfRecording += ProcessingOnEndOfRecording;
        return processing;
    }

    private Task DisposeProcessingAsync(ArchiveProcessing processing)
    {
        // Detached first, so a disposed processing no longer triggers the all-stopped check.
        processing.EndOfRecording -= ProcessingOnEndOfRecording;
        return processing.DisposeAsync();
    }

    private void ProcessingOnEndOfRecording(object? sender, EventArgs e)
    {
        IReadOnlyList<ArchiveProcessing> processings;
        lock (_syncRoot)
        {
            processings = _archiveChannels;
        }
        // All returns true for an empty list, so EndOfRecording also fires when no channels are
        // set.
        bool allEndOfRecording = processings.All(processing => processing.IsStopped);
        
        if (allEndOfRecording)
        {
            EndOfRecording?.Invoke(this, EventArgs.Empty);
        }
    }
}
