/*
 * Keeps an ordered, observable list of servers built from the session and saves the session when
 * the list or a server's address, credentials or state changes. It also keeps reconnecting servers
 * that are disconnected with temporary errors. Each server has at most one connect attempt or
 * retry loop, guarded by its entry in _connectTokens, and at most one reconnect countdown, guarded
 * by _delayTokens. Callers cancel either one by looking up that entry. A retry loop alternates
 * ConnectAsync with a five-second countdown until the state is no longer a temporary error or
 * Dispose cancels the lifetime token.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using TelreRex.Common;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon;

namespace TelreRex.Configurator.SDK.Services
{
    // ReSharper disable once UnusedType.Global
    internal abstract class ServersProviderBase<TServer> : IServersProvider<TServer>
        where TServer : IServer
    {
        private          int                                                                 _disposed;
        private readonly CancellationTokenSource                                             _lifetime;
        private readonly ObservableCollection<TServer>                                       _serversCollection;
        /// <summary>
        /// An entry exists only while DelayAsync counts down for the server; TryToConnect cancels
        /// it to skip the wait.
        /// </summary>
        private readonly ConcurrentDictionary<TServer, CancellationTokenSource>              _delayTokens    = new();
        /// <summary>
        /// An entry exists only while a single attempt or a retry loop owns the server; a failed
        /// TryAdd means another one is already running.
        /// </summary>
        private readonly ConcurrentDictionary<TServer, CancellationTokenSource>              _connectTokens  = new();
        private readonly ChangeNotificationWrapper                                           _serversNotifications;

        protected ServersProviderBase(
            IDataModel<ISession> sessionModel,
            IServersFactory<TServer> serversFactory)
        {
            SessionModel = sessionModel ?? throw new ArgumentNullException(nameof(sessionModel));
            // Assigned before CreateServersCollection runs, because a derived override can use the
            // factory while building the collection.
            ServersFactory = serversFactory ?? throw new ArgumentNullException(nameof(serversFactory));
            _lifetime = new CancellationTokenSource();
            _serversCollection = CreateServersCollection(sessionModel.Data);
            Servers = new (_serversCollection);
            // The wrapper reports both list changes and item property changes, and these drive
            // saving and reconnecting.
            _serversNotifications = new ChangeNotificationWrapper(_serversCollection);
            _serversNotifications.CollectionChanged += ServersNotificationsOnCollectionChanged;
            _serversNotifications.CollectionItemPropertyChanged += ServersNotificationsOnCollectionItemPropertyChanged;
            foreach (var cameraServer in _serversCollection)
            {
                RepeatTryToConnect(cameraServer);
            }
        }

        protected abstract ObservableCollection<TServer> CreateServersCollection(ISession session);

        public void Dispose()
        {
            // Exchange makes a second or concurrent Dispose return without repeating the teardown.
            if (Interlocked.Exchange(ref _disposed, 1) != 0)
                return;
            // Handlers are removed first so the disconnects and the Clear below neither save the
            // session nor start new retry loops.
            _serversNotifications.CollectionChanged -= ServersNotificationsOnCollectionChanged;
            _serversNotifications.CollectionItemPropertyChanged -= ServersNotificationsOnCollectionItemPropertyChanged;
            _serversNotifications.UnsubscribeFromAllEvents();
            // Cancelling the lifetime token ends every running attempt, loop and countdown through
            // their linked tokens.
            _lifetime.Cancel();
            // Every server is disconnected before any of them is disposed.
            foreach (var cameraServer in _serversCollection)
            {
                cameraServer.Disconnect();
            }
            foreach (var cameraServer in _serversCollection)
            {
                cameraServer.Dispose();
            }
            _serversCollection.Clear();
            _lifetime.Dispose();
        }

        IEnumerable<IServer> IServersProvider.Servers => Servers.Cast<IServer>();
        IEnumerable<TServer> IServersProvider<TServer>.Servers => Servers;
        private ReadOnlyObservableCollection<TServer> Servers { get; }
        private IDataModel<ISession> SessionModel { get; }
        protected IServersFactory<TServer> ServersFactory { get; }


        public int IndexOf(TServer server) => _serversCollection.IndexOf(server);

        public async void ChangeConnectionPoint(TServer server, string newHost, uint newPort)
        {
            // The running attempt removes its entry only after it winds down, so this polls every
            // millisecond and re-cancels until the slot is free. Only then is the new address
            // applied and a fresh loop allowed to take the slot.
            while (_connectTokens.TryGetValue(server, out var tokenSource))
            {
                tokenSource.Cancel();
                await Task.Delay(TimeSpan.FromMilliseconds(1)).ConfigureAwait(false);
            }
            server.ChangeConnectionPoint(newHost, newPort);
            RepeatTryToConnect(server);
        }

        public void MoveServer(int serverIndex, int newIndex)
        {
            _serversCollection.Move(serverIndex, newIndex);
        }

        public void OrderByName(bool ascending = true)
        {
            var orderedCollection = ascending
                ? _serversCollection.OrderBy(x => x.Name).ToList()
                : _serversCollection.OrderByDescending(x => x.Name).ToList();
            ReorderServersCollection(orderedCollection);
        }

        public void OrderByHost(bool ascending = true)
        {
            var orderedCollection = ascending
                ? _serversCollection.OrderBy(x => x.Host, new IpAddressComparer()).ToList()
                : _serversCollection.OrderByDescending(x => x.Host, new IpAddressComparer()).ToList();
            ReorderServersCollection(orderedCollection);
        }

        private void ReorderServersCollection(IReadOnlyList<TServer> orderedCollection)
        {
            // Moves each server into position i in turn. For current order C, A, B sorted to A, B,
            // C: A moves from 1 to 0 giving A, C, B; B moves from 2 to 1; C is already at 2. Each
            // move raises a collection change and so a session save.
            for (var i = 0; orderedCollection.Count > i; i++)
            {
                var oldIndex = _serversCollection.IndexOf(orderedCollection[i]);
                _serversCollection.Move(oldIndex, i);
            }
        }

        public TServer AddServer(string host, uint port, string password, int index)
        {
            // An existing server with the same host and port is returned unchanged, and the
            // password and index are ignored.
            var server = _serversCollection.FirstOrDefault(s => s.Host == host && s.Port == port);
            if (null != server)
                return server;
            server = ServersFactory.CreateServer(host, port, password);
            // An index below zero, or at or past the end, appends; with three servers, index 3 or
            // -1 adds at the end.
            if (index >= 0 && index < _serversCollection.Count)
                _serversCollection.Insert(index, server);
            else
                _serversCollection.Add(server);
            RepeatTryToConnect(server);
            return server;
        }

        public void Remove(TServer server)
        {
            // Cancelling first stops a running attempt or loop before the server is disconnected
            // and disposed.
            if (_connectTokens.TryGetValue(server, out var cts))
            {
                cts.Cancel();
            }
            // Removal triggers a session save through the collection-change handler.
            _serversCollection.Remove(server);
            server.Disconnect();
            server.Dispose();
        }

        public async void TryToConnect(TServer server)
        {
            // Makes one immediate connect attempt, unlike the retry loop.
            if (server.ServerState is ServerState.Connected or ServerState.Connecting)
                return;
            // If a retry loop is in its countdown, cancelling the countdown makes that loop
            // attempt at once, so no separate attempt is started here.
            if (_delayTokens.TryGetValue(server, out var delayCts))
            {
                delayCts.Cancel();
                return;
            }
            using var cancellationTokenSource = new CancellationTokenSource();
            if (!_connectTokens.TryAdd(server, cancellationTokenSource))
                return;
            using var combineTokens = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, cancellationTokenSource.Token);
            // Connection failures are swallowed; the resulting server state decides what happens
            // next.
            try
            {
                await server.ConnectAsync(combineTokens.Token).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            _connectTokens.TryRemove(server, out _);
            // A retry loop refused while this attempt held the slot is started now instead.
            if (!combineTokens.IsCancellationRequested && ServerStateHelper.IsDisconnectedWithTemporaryErrors(server.ServerState))
                RepeatTryToConnect(server);
        }

        private void ServersNotificationsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SessionModel.Save();
        }

        private void ServersNotificationsOnCollectionItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // A temporary-error disconnect starts a retry loop, which returns at once if the
                // server already has one; any other state change is saved.
                case nameof(IServer.ServerState):
                    var server = (TServer) sender;
                    if (ServerStateHelper.IsDisconnectedWithTemporaryErrors(server.ServerState))
                    {
                        RepeatTryToConnect(server);
                    }
                    else
                    {
                        SessionModel.Save();
                    }
                    break;
                case nameof(IServer.Host):
                case nameof(IServer.Port):
                case nameof(IServer.Credentials):
                    SessionModel.Save();
                    break;
                default:
                    break;
            }
        }

        private async void RepeatTryToConnect(TServer server)
        {
            using var connectTokenSource = new CancellationTokenSource();
            // Only one loop or attempt runs per server; a later call returns while this one holds
            // the slot.
            if (!_connectTokens.TryAdd(server, connectTokenSource))
                return;
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, connectTokenSource.Token);
            while (ServerStateHelper.IsDisconnectedWithTemporaryErrors(server.ServerState) && !combined.IsCancellationRequested)
            {
                try
                {
                    await server.ConnectAsync(combined.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the loop; other failures fall through to the state check
                    // and countdown.
                    break;
                }
                catch (Exception)
                {
                }
                // The countdown runs only while the server is still in a temporary-error state, so
                // a success or a permanent failure ends the loop without waiting.
                if (ServerStateHelper.IsDisconnectedWithTemporaryErrors(server.ServerState))
                {
                    await DelayAsync(server, combined.Token).ConfigureAwait(false);
                }
            }

            // Releasing the slot ends ChangeConnectionPoint's wait and lets later calls start a
            // new loop.
            _connectTokens.TryRemove(server, out _);
        }

        private async Task DelayAsync(TServer server, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return;
            using var delayTokenSource = new CancellationTokenSource();
            // If a countdown is already running for this server, it is left alone and this call
            // returns immediately.
            if (!_delayTokens.TryAdd(server, delayTokenSource))
                return;
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, delayTokenSource.Token);
            // Cancelling either token makes Task.Delay throw; the exception is caught and the
            // countdown ends early.
            try
            {
                // Counts 5, 4, 3, 2, 1 in one-second steps and publishes each value so the
                // remaining time can be shown; the full wait is about five seconds.
                for (int i = 5; i > 0; i--)
                {
                    server.TimeToReconnect = i;
                    await Task.Delay(TimeSpan.FromSeconds(1), combined.Token).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }

            _delayTokens.TryRemove(server, out _);
            // Reset to zero whether the countdown completed or was cancelled.
            server.TimeToReconnect = 0;
        }

    }
}
