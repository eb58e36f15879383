/*
 * Keeps a read-only, UI-bound collection of person checkpoint settings in step with the servers
 * that expose an analytics checkpoint-settings endpoint. The constructor fetches settings from the
 * current servers in the background, then reacts to changes in the server list and in each
 * server's state, and a periodic timer re-polls every server through UpdateConditions. Create,
 * Update and Remove pass the call to the first server that has an endpoint and return that
 * server's response. Changes to the backing collection go through AddConditions, RemoveConditions
 * and Reset, which post the work to the dispatcher and raise SettingsUpdated; BlockUpdateSettings
 * and UnBlockUpdateSettings pause and resume the polling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.Services;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using Timer = System.Timers.Timer;
using Microsoft.Extensions.Logging;

namespace TelreRex.ClientCore.Models
{
    public class PersonCheckpointSettingsProvider : NotifyObject, IPersonCheckpointSettingsProvider, IDisposable
    {
        public PersonCheckpointSettingsProvider(IServerProvider serverProvider, IDispatcherService dispatcherService, ILoggerFactory loggerFactory)
        {
            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
            DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            _logger = loggerFactory.CreateLogger("PersonCheckpointSettingsProvider");
            // The backing collection is created by its field initializer, which runs before this
            // body, so the read-only view wraps a live, non-null collection.
            PersonCheckpointConditions = new(_personCheckpointSettings);
            // The fetches run on background tasks, and their results reach the collection later
            // through GetSettingsComplete, not before the constructor returns.
            AddServers(ServerProvider.Servers.Where(x => x.Analytics != null));

            // The wrapper relays both list changes and property changes of the individual servers,
            // which is how state changes reach ServersNotificationsOnPropertyChanged.
            _serversNotifications = new ChangeNotificationWrapper(ServerProvider.Servers);
            _serversNotifications.CollectionChanged += Servers_CollectionChanged;
            _serversNotifications.CollectionItemPropertyChanged += ServersNotificationsOnPropertyChanged;

            // The interval is 10000 ms, so with AutoReset the collection is re-polled every 10
            // seconds, starting as soon as Enabled is set.
            _timer = new Timer(10000);
            _timer.Elapsed += TimerOnElapsed;
            _timer.AutoReset = true;
            _timer.Enabled = true;
        }

        /// <summary>
        /// Callback for a background fetch that appends everything the server returned. Duplicate
        /// IDs are collapsed later by AllConditionsAddRange. Cancellations are swallowed, and other
        /// failures are logged by message only.
        /// </summary>
        private void GetSettingsComplete(GetPersonCheckpointSettingsResponse response)
        {
            try
            {
                AddConditions(response.PersonCheckpointSettings);
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }
        }

        /// <summary>
        /// The poll is started and not awaited, so a slow poll can still be running when the next
        /// tick starts another one; both use the token from _lifeTime.
        /// </summary>
        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Task.Run(async () => await UpdateConditions(_lifeTime.Token));
        }

        /// <summary>
        /// Raised once for every add or remove request (including empty ones), after a successful
        /// Update, and during polling when a known setting's Marker differs from the server's.
        /// </summary>
        public event EventHandler SettingsUpdated;

        public ReadOnlyObservableCollection<PersonCheckpointsSettings> PersonCheckpointConditions { get; }
        private IServerProvider ServerProvider { get; }
        private IDispatcherService DispatcherService { get; }

        /// <summary>
        /// Held only while dispatcher work is being scheduled; the collection changes themselves
        /// run inside the dispatched callbacks.
        /// </summary>
        private readonly object _lock = new();
        private readonly Lifetime _lifeTime = new();
        private readonly AdvancedObservableCollection<PersonCheckpointsSettings> _personCheckpointSettings = new();
        
        /// <summary>
        /// Adds locally only, with no server call. A setting whose ID is already present is ignored
        /// without raising SettingsUpdated.
        /// </summary>
        public void AddPersonCheckpointCondition(PersonCheckpointsSettings condition)
        {
            try
            {
                var existed = _personCheckpointSettings.FirstOrDefault(x => x.ID == condition.ID);
                if (existed == null)
                {
                    AddConditions([condition]);
                }
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }
        }

        /// <summary>
        /// Only the first server with a checkpoint-settings endpoint is called, because the loop
        /// returns after its response. For example, with servers A (no endpoint), B and C, only B
        /// is asked. Local items are removed only on SuccessResponse. No eligible server, a
        /// cancellation or an exception all yield a FailedResponse.
        /// </summary>
        public async Task<IResponseStatus> Remove(IReadOnlyList<PersonCheckpointsSettings> toRemove, CancellationToken cancellationToken)
        {
            try
            {
                var servers = ServerProvider.Servers.Where(x => x.Analytics != null).ToList();
                foreach (var server in servers)
                {
                    if (server.Analytics?.PersonCheckpointSettings == null)
                    { continue; }

                    var result = await server.Analytics.PersonCheckpointSettings.DeleteSettingsAsync(toRemove, cancellationToken);
                    if (result is SuccessResponse)
                    {
                        RemoveConditions(toRemove);
                    }

                    return result;
                }
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }

            return new FailedResponse();
        }

        /// <summary>
        /// Same single-server pattern as Remove. Local items are not touched here; on success
        /// SettingsUpdated is raised, and the changed data arrives with the next poll.
        /// </summary>
        public async Task<IResponseStatus> Update(IReadOnlyList<PersonCheckpointsSettings> toUpdate, CancellationToken cancellationToken)
        {
            try
            {
                var servers = ServerProvider.Servers.Where(x => x.Analytics != null).ToList();
                foreach (var server in servers)
                {
                    if (server.Analytics?.PersonCheckpointSettings == null)
                    { continue; }

                    var result = await server.Analytics.PersonCheckpointSettings.UpdateSettingsAsync(toUpdate, cancellationToken);
                    if (result is SuccessResponse)
                    {
                        SettingsUpdated?.Invoke(this, EventArgs.Empty);
                    }

                    return result;
                }
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }

            return new FailedResponse();
        }

        /// <summary>
        /// Here cancellation is caught by the general handler, so it is logged too. The created
        /// settings are returned to the caller and not added locally. When no server is eligible or
        /// the call fails, the result is an empty list paired with a FailedResponse.
        /// </summary>
        public async Task<GetPersonCheckpointSettingsResponse> Create(IReadOnlyList<PersonCheckpointsSettings> toCreate, CancellationToken cancellationToken)
        {
            try
            {
                var servers = ServerProvider.Servers.Where(x => x.Analytics != null).ToList();
                foreach (var server in servers)
                {
                    if (server.Analytics?.PersonCheckpointSettings == null)
                    { continue; }

                    return await server.Analytics.PersonCheckpointSettings.CreateSettingsAsync(toCreate, cancellationToken);
                }
            }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }

            return new GetPersonCheckpointSettingsResponse(Array.Empty<PersonCheckpointsSettings>(),
                new FailedResponse());
        }

        /// <summary>
        /// Runs in three passes: gather settings from every eligible server, merge them by ID into
        /// the local collection, then drop local settings that no server returned. For example,
        /// with local IDs {1,2} and server IDs {2,3}, setting 2 is updated in place, 3 is added and
        /// 1 is removed.
        /// </summary>
        public async Task UpdateConditions(CancellationToken cancellationToken)
        {
            try
            {
                var conditionsFromServers = new List<PersonCheckpointsSettings>();
                var servers = ServerProvider.Servers.Where(x => x.Analytics != null).ToList();
                foreach (var server in servers)
                {
                    if (server.Analytics?.PersonCheckpointSettings == null)
                    { continue; }

                    // An exception from any one server leaves this method, so in that round
                    // nothing is merged or removed.
                    var updated = await server.Analytics.PersonCheckpointSettings.GetSettingsAsync(false, cancellationToken);
                    conditionsFromServers.AddRange(updated.PersonCheckpointSettings);
                }

                foreach (var fromServer in conditionsFromServers)
                {
                    var existed = _personCheckpointSettings.FirstOrDefault(x => x.ID == fromServer.ID);
                    if (existed != null)
                    {
                        // The change is signalled before UpdateData copies the new values, and it
                        // is signalled only when the Marker differs.
                        if (existed.Marker != fromServer.Marker)
                        {
                            SettingsUpdated?.Invoke(this, EventArgs.Empty);
                        }

                        existed.UpdateData(fromServer.Marker, fromServer.Range, fromServer.DaysOfWeek, fromServer.Groups,
                            fromServer.IsDeleted);
                    }
                    else
                    {
                        // If two servers return the same ID, the DistinctBy pass in
                        // AllConditionsAddRange keeps a single copy.
                        AddConditions([fromServer]);
                    }
                }

                // Removals are requested one item at a time. Because additions are posted through
                // the dispatcher, items queued just above may not yet be in the collection when
                // this pass runs.
                foreach (var existed in _personCheckpointSettings)
                {
                    var fromServer = conditionsFromServers.FirstOrDefault(x => x.ID == existed.ID);
                    if (fromServer == null)
                    {
                        RemoveConditions([existed]);
                    }
                }
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }
        }

        /// <summary>
        /// Stopping the timer prevents new polls, but a poll that is already running still
        /// completes.
        /// </summary>
        public void BlockUpdateSettings()
        {
            _timer?.Stop();
        }

        public void UnBlockUpdateSettings()
        {
            _timer?.Start();
        }

        private readonly ChangeNotificationWrapper _serversNotifications;
        private readonly Timer? _timer;
        private readonly ILogger _logger;

        /// <summary>
        /// Only ServerState changes of servers with analytics are handled. IncorrectRole drops that
        /// server's settings and then re-fetches them. Disabled only drops them. Every other state
        /// is ignored.
        /// </summary>
        private void ServersNotificationsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(IServer.ServerState))
                {
                    if (sender is IServer { Analytics: not null } updated
                        && updated.ServerState == ServerState.IncorrectRole)
                    {
                        RemoveServer(updated);
                        if (updated.Analytics?.PersonCheckpointSettings != null)
                        {
                            GetSettingsFromServer(updated, GetSettingsComplete);
                        }
                    }
                    else if (sender is IServer { Analytics: not null } deleted
                             && deleted.ServerState == ServerState.Disabled)
                    {
                        RemoveServer(deleted);
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }
        }

        private void AddServers(IEnumerable<IServer> servers)
        {
            foreach (var server in servers.Where(x => x.Analytics != null).ToList())
            {
                if (server == null) { return; }
                if (server.Analytics?.PersonCheckpointSettings == null)
                { continue; }

                GetSettingsFromServer(server, GetSettingsComplete);
            }
        }

        private void RemoveServers(IEnumerable<IServer> servers)
        {
            foreach (var server in servers)
            {
                RemoveServer(server);
            }
        }

        /// <summary>
        /// The matching settings are copied with ToArray before removal, so the collection is not
        /// enumerated while it changes. When nothing matches, RemoveConditions still raises
        /// SettingsUpdated.
        /// </summary>
        private void RemoveServer(IServer server)
        {
            try
            {
                var usageConditions = _personCheckpointSettings.Where(c => c.Server.Matches(server.Marker)).ToArray();
                RemoveConditions(usageConditions);
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget: the caller does not observe exceptions from the task, and the fetch
        /// uses no token, so it is not tied to _lifeTime. The callback runs on a thread-pool
        /// thread.
        /// </summary>
        private void GetSettingsFromServer(IServer server, Action<GetPersonCheckpointSettingsResponse> getSettingsCompleteAction)
        {
            Task.Run(async () =>
            {
                if (server.Analytics?.PersonCheckpointSettings != null)
                {
                    var getResponse = await server.Analytics.PersonCheckpointSettings.GetSettingsAsync(false, CancellationToken.None);
                    getSettingsCompleteAction?.Invoke(getResponse);
                }
            });
        }

        /// <summary>
        /// An empty batch raises SettingsUpdated directly; otherwise AllConditionsAddRange raises
        /// it after the change, so each call leads to one notification.
        /// </summary>
        private void AddConditions(IReadOnlyCollection<PersonCheckpointsSettings> conditions)
        {
            if (conditions.Count < 1)
            {
                SettingsUpdated?.Invoke(this, EventArgs.Empty);
                return;
            }

            AllConditionsAddRange(conditions);
        }

        private void RemoveConditions(IReadOnlyCollection<PersonCheckpointsSettings> conditions)
        {
            if (conditions.Count < 1)
            {
                SettingsUpdated?.Invoke(this, EventArgs.Empty);
                return;
            }

            AllConditionsRemoveRange(conditions);
        }

        /// <summary>
        /// Added servers are fetched, removed servers have their settings dropped, and Reset
        /// rebuilds from the current servers. Replace and Move are ignored. The default branch is
        /// reached only by an action value outside the defined enum members.
        /// </summary>
        private void Servers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems == null) { break; }
                        var servers = e.NewItems.Cast<IServer>();
                        AddServers(servers);
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems == null) { break; }
                        var servers = e.OldItems.Cast<IServer>();
                        RemoveServers(servers);
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        var servers = ServerProvider.Servers.Where(x => x.Analytics != null).ToList();
                        Reset(servers);
                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    {
                        break;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        /// <summary>
        /// Each server's response goes to Reset(response), which replaces the whole collection.
        /// With two servers, the collection ends up holding only the settings of whichever response
        /// is applied last.
        /// </summary>
        private void Reset(IReadOnlyCollection<IServer> servers)
        {
            foreach (var server in servers)
            {
                if (server.Analytics?.PersonCheckpointSettings == null)
                { continue; }

                GetSettingsFromServer(server, Reset);
            }
        }

        /// <summary>
        /// SetItems replaces the whole contents, and unlike the add and remove paths it raises no
        /// SettingsUpdated.
        /// </summary>
        private void Reset(GetPersonCheckpointSettingsResponse conditions)
        {
            try
            {
                var settings = conditions.PersonCheckpointSettings;
                lock (_lock)
                {
                    DispatcherService.BeginInvokeIfRequired(() =>
                    {
                        _personCheckpointSettings.SetItems(settings);
                    });
                }
            }
            catch (TaskCanceledException)
            { }
            catch (OperationCanceledException)
            { }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, exception.Message);
            }
        }

        /// <summary>
        /// DistinctBy keeps the first item for each ID, so an existing setting wins over a newly
        /// added duplicate. For example, {A(id 1)} plus {A'(id 1), B(id 2)} gives three items; the
        /// distinct count of 2 differs, so the collection is reset to {A, B}.
        /// </summary>
        private void AllConditionsAddRange(IReadOnlyCollection<PersonCheckpointsSettings> conditions)
        {
            lock (_lock)
            {
                DispatcherService.BeginInvokeIfRequired(() =>
                {
                    _personCheckpointSettings.AddItems(conditions);
                    var distinct = _personCheckpointSettings.DistinctBy(x => x.ID).ToList();
                    if (distinct.Count != _personCheckpointSettings.Count)
                    {
                        _personCheckpointSettings.SetItems(distinct);
                    }
                    SettingsUpdated?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        private void AllConditionsRemoveRange(IReadOnlyCollection<PersonCheckpointsSettings> conditions)
        {
            lock (_lock)
            {
                DispatcherService.BeginInvokeIfRequired(() =>
                {
                    _personCheckpointSettings.RemoveItems(conditions);
                    // Raised inside the dispatched callback, so handlers run wherever
                    // BeginInvokeIfRequired executes the work.
                    SettingsUpdated?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        /// <summary>
        /// The timer is stopped before its handler is detached, and the lifetime is disposed last,
        /// after the event sources are released.
        /// </summary>
        public void Dispose()
        {
            _serversNotifications.CollectionChanged -= Servers_CollectionChanged;
            _serversNotifications.UnsubscribeFromAllEvents();
            _timer.Stop();
            _timer.Elapsed -= TimerOnElapsed;
            _timer.Dispose();
            _lifeTime.Dispose();
        }
    }
}
