/*
 * Keeps one observable list of the conditions from every server that has analytics, and keeps that
 * list in step with the server collection. A subclass only says how to fetch one server's
 * conditions. The constructor loads the servers already present and then subscribes to changes in
 * the collection and in each server's properties. Servers that are added or reach Running load
 * their conditions, while servers that are removed or reach Stopped drop theirs, and a Reset
 * fetches everything again. Every change to the backing list runs through the dispatcher under
 * _syncRoot.
 */
using System.Collections.ObjectModel;
using Catel.Data;
using Catel.Services;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;

namespace TelreRex.ClientCore.Models;

public abstract class ConditionProvider<TCondition> : NotifyObject, IConditionProvider, IDisposable
    where TCondition : ConditionBase
{
    /// <summary>
    /// Reports both changes to the Servers collection and property changes of its items, and is
    /// unsubscribed in Dispose.
    /// </summary>
    private readonly ChangeNotificationWrapper _serversNotifications;
    /// <summary>
    /// Guards _allConditions and the snapshots of Servers; it is held only for short synchronous
    /// steps and never across an await.
    /// </summary>
    private readonly object _syncRoot = new();
    private readonly AdvancedObservableCollection<ConditionBase> _allConditions = [];

    protected ConditionProvider(IServerProvider serverProvider, IDispatcherService dispatcherService)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
        AllConditions = new ReadOnlyObservableCollection<ConditionBase>(_allConditions);

        // AddServers is async void, so the constructor returns before any conditions arrive.
        AddServers(ServerProvider.Servers.Where(x => x.Analytics != null));

        _serversNotifications = new ChangeNotificationWrapper(ServerProvider.Servers);
        _serversNotifications.CollectionChanged += Servers_CollectionChanged;
        _serversNotifications.CollectionItemPropertyChanged += ServersNotificationsOnPropertyChanged;
    }

    protected abstract Task<IReadOnlyList<TCondition>> GetConditionsAsync(IServer server);

    private IServerProvider ServerProvider { get; }
    private IDispatcherService DispatcherService { get; }

    public ReadOnlyObservableCollection<ConditionBase> AllConditions { get; }

    public ConditionBase FindAnyCondition(Guid id)
    {
        // IDs are strings, so the Guid is compared in its default lowercase, hyphenated form; an
        // ID written in another case or format is not found, and a missing ID gives null.
        return AllConditions.FirstOrDefault(x => x.ID == id.ToString());
    }

    /// <summary>
    /// Fetches from each analytics server in turn and then replaces the whole list with the result.
    /// </summary>
    public async Task UpdateConditions()
    {
        List<TCondition> localConditions = [];

        IEnumerable<IServer> servers;

        lock (_syncRoot)
        {
            // Takes a snapshot, so later changes to Servers don't disturb the loop over the
            // awaits.
            servers = ServerProvider.Servers.Where(x => x.Analytics != null).ToList();
        }

        foreach (var server in servers)
        {
            var conditions = await GetConditionsAsync(server);

            localConditions.AddRange(conditions);
        }

        lock (_syncRoot)
        {
            // The remove and the add are posted as two separate actions; because the add returns
            // early on empty input, no fetched conditions leaves the list empty.
            AllConditionsRemoveRange(_allConditions);
            AllConditionsAddRange(localConditions);
        }
    }

    /// <summary>
    /// Reacts only to ServerState: Running reloads that server's conditions, Stopped drops them,
    /// and any other state leaves the list as it is; any exception from fetching is caught and
    /// dropped here.
    /// </summary>
    private async void ServersNotificationsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        try
        {
            if (e.PropertyName == nameof(IServer.ServerState))
            {
                // add to collection
                if ((sender is IServer { Analytics: not null } s) && s.ServerState == ServerState.Running)
                {
                    // Clears entries left from an earlier run, so the fresh fetch replaces them
                    // and doesn't add to them.
                    RemoveServer(s);
                    await AddConditions(s);
                }
                // remove from collection
                else if ((sender is IServer { Analytics: not null } m) && m.ServerState == ServerState.Stopped)
                {
                    RemoveServer(m);
                }
            }
        }
        catch (Exception)
        {
            // empty
        }
    }

    /// <summary>
    /// Callers don't wait for this; the servers are fetched one after another.
    /// </summary>
    private async void AddServers(IEnumerable<IServer> servers)
    {
        var analyticsServers = servers.Where(x => x.Analytics != null).ToList();

        foreach (var server in analyticsServers)
        {
            await AddConditions(server);
        }
    }

    private void RemoveServers(IEnumerable<IServer> servers)
    {
        foreach (var server in servers)
        {
            RemoveServer(server);
        }
    }

    private void RemoveServer(IServer server)
    {
        ConditionBase[] forDelete;

        lock (_syncRoot)
        {
            // Conditions are matched to a server through its Marker; they are chosen under the
            // lock and removed later through the dispatcher.
            forDelete = _allConditions.Where(c => c.Server.Matches(server.Marker)).ToArray();
        }

        RemoveConditions(forDelete);
    }

    private async Task AddConditions(IServer server)
    {
        if (server == null)
            return;

        var conditions = await GetConditionsAsync(server);

        AllConditionsAddRange(conditions);
    }

    private void RemoveConditions(IReadOnlyCollection<ConditionBase> conditions)
    {
        // Empty input posts no dispatcher action.
        if (conditions.Count < 1)
            return;

        AllConditionsRemoveRange(conditions);
    }

    /// <summary>
    /// Replace and Move leave the conditions unchanged, and any other action throws.
    /// </summary>
    private async void Servers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
            {
                if (e.NewItems != null)
                {
                    var newServers = e.NewItems.Cast<IServer>();

                    AddServers(newServers);
                }

                break;
            }
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
            {
                if (e.OldItems != null)
                {
                    var oldServers = e.OldItems.Cast<IServer>();

                    RemoveServers(oldServers);
                }

                break;
            }
            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
            {
                // Takes a fresh snapshot, because a Reset event carries no item lists.
                var servers = ServerProvider.Servers.Where(x => x.Analytics != null).ToList();

                await ResetAsync(servers);

                break;
            }
            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async Task ResetAsync(IReadOnlyCollection<IServer> servers)
    {
        List<TCondition> conditions = [];

        foreach (var server in servers)
        {
            conditions.AddRange(await GetConditionsAsync(server));
        }

        // One SetItems replaces the whole list with the conditions of all servers; when none of
        // them returns any, the list stays unchanged.
        Reset(conditions);
    }

    private void Reset(IReadOnlyCollection<TCondition> conditions)
    {
        if (!conditions.Any())
            return;

        // Runs directly when already on the dispatcher thread, otherwise it is queued there.
        DispatcherService.BeginInvokeIfRequired(() =>
        {
            lock (_syncRoot)
            {
                _allConditions.SetItems(conditions);
            }
        });
    }

    public void Dispose()
    {
        // Removes this handler and then every remaining subscription on the wrapper; loads already
        // started still finish.
        _serversNotifications.CollectionChanged -= Servers_CollectionChanged;

        _serversNotifications.UnsubscribeFromAllEvents();
    }

    /// <summary>
    /// Example: with [A(id1), B(id2)], adding A'(id1) gives [A, B, A']; the reversed distinct set
    /// is {A', B}, so A is removed, leaving [B, A'].
    /// </summary>
    private void AllConditionsAddRange(IReadOnlyCollection<TCondition> conditions)
    {
        if (!conditions.Any())
            return;

        DispatcherService.BeginInvokeIfRequired(() =>
        {
            lock (_syncRoot)
            {
                _allConditions.AddItems(conditions);
                // Of the conditions with one ID, the one added last stays.
                _allConditions.RemoveItems(_allConditions.Except(_allConditions.Reverse().DistinctBy(x => x.ID)));
            }
        });
    }

    /// <summary>
    /// Unlike RemoveConditions, this posts even for an empty collection.
    /// </summary>
    private void AllConditionsRemoveRange(IReadOnlyCollection<ConditionBase> conditions)
    {
        DispatcherService.BeginInvokeIfRequired(() =>
        {
            lock (_syncRoot)
            {
                _allConditions.RemoveItems(conditions);
            }
        });
    }
}
