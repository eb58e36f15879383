using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Catel.Services;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// The rows of the server list: one per saved server state, in the saved order, plus the rows
    /// of discovered servers that the list adds. Each row follows its saved state (switched on or
    /// off) and, while the server is in the provider, the server's name, state and errors. Changes
    /// from other threads reach the rows through the dispatcher.
    /// </summary>
    public class ServerInfoCollection : ObservableCollection<ServerInfo>, IDisposable
    {
        private readonly ReadOnlyObservableCollection<ServerSavedState> _states;
        private readonly ReadOnlyObservableCollection<IServer> _servers;
        private readonly ServersFatalErrorsWatcher _errorsWatcher;
        private readonly IDispatcherService _dispatcherService;

        public ServerInfoCollection(ReadOnlyObservableCollection<ServerSavedState> states, ReadOnlyObservableCollection<IServer> servers,
            ServersFatalErrorsWatcher errorsWatcher, IDispatcherService dispatcherService)
        {
            _states = states ?? throw new ArgumentNullException(nameof(states));
            _servers = servers ?? throw new ArgumentNullException(nameof(servers));
            _errorsWatcher = errorsWatcher ?? throw new ArgumentNullException(nameof(errorsWatcher));
            _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

            foreach (var state in _states)
                AddState(state);

            ((INotifyCollectionChanged)_states).CollectionChanged += OnStatesChanged;
            ((INotifyCollectionChanged)_servers).CollectionChanged += OnServersChanged;
            _errorsWatcher.ErrorsListChanged += OnErrorsListChanged;
            foreach (var server in _servers)
                server.PropertyChanged += OnServerPropertyChanged;
        }

        public void Dispose()
        {
            ((INotifyCollectionChanged)_states).CollectionChanged -= OnStatesChanged;
            ((INotifyCollectionChanged)_servers).CollectionChanged -= OnServersChanged;
            _errorsWatcher.ErrorsListChanged -= OnErrorsListChanged;
            foreach (var server in _servers)
                server.PropertyChanged -= OnServerPropertyChanged;
            foreach (var state in _states)
                state.PropertyChanged -= OnStatePropertyChanged;
        }

        private ServerInfo Find(Marker marker) => this.FirstOrDefault(x => x.Marker == marker);

        private void AddState(ServerSavedState state)
        {
            state.PropertyChanged += OnStatePropertyChanged;
            var info = Find(state.Marker);
            if (info == null)
            {
                info = new ServerInfo(state.Marker);
                Add(info);
            }

            info.IsEnabled = state.IsActive;
            UpdateFromServer(info);
        }

        private void UpdateFromServer(ServerInfo info)
        {
            var server = _servers.FirstOrDefault(x => x.Marker == info.Marker);
            if (server == null)
            {
                info.ServerState = ServerState.Offline;
                return;
            }

            info.Name = server.Name;
            info.Uuid = string.IsNullOrEmpty(server.Uuid) ? info.Uuid : server.Uuid;
            info.ServerState = server.ServerState;
            info.Errors = server.Diagnostic?.Errors ?? Array.Empty<IErrorDescriptor>();
        }

        private void OnStatesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _dispatcherService.BeginInvoke(() =>
            {
                if (e.OldItems != null)
                {
                    foreach (ServerSavedState state in e.OldItems)
                    {
                        state.PropertyChanged -= OnStatePropertyChanged;
                        var info = Find(state.Marker);
                        if (info != null)
                            Remove(info);
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (ServerSavedState state in e.NewItems)
                        AddState(state);
                }
            });
        }

        private void OnStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var state = (ServerSavedState)sender;
            _dispatcherService.BeginInvoke(() =>
            {
                var info = Find(state.Marker);
                if (info != null)
                    info.IsEnabled = state.IsActive;
            });
        }

        private void OnServersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IServer server in e.OldItems)
                    server.PropertyChanged -= OnServerPropertyChanged;
            }

            if (e.NewItems != null)
            {
                foreach (IServer server in e.NewItems)
                    server.PropertyChanged += OnServerPropertyChanged;
            }

            _dispatcherService.BeginInvoke(() =>
            {
                foreach (var info in this)
                    UpdateFromServer(info);
            });
        }

        private void OnServerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnErrorsListChanged((IServer)sender);
        }

        private void OnErrorsListChanged(IServer server)
        {
            _dispatcherService.BeginInvoke(() =>
            {
                var info = Find(server.Marker);
                if (info != null)
                    UpdateFromServer(info);
            });
        }
    }
}
