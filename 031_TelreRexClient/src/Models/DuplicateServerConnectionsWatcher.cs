/*
 * Disconnects a connected server when it duplicates another connected one. At construction every
 * server already connected is checked. Afterwards each server whose ServerState changes to
 * Connected is checked against the others, and a match is removed from the provider and
 * disconnected on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TelreRex.Client.SDK;
using Catel.Data;
using Catel.Services;

namespace TelreRex.Client.Models
{
	public class DuplicateServerConnectionsWatcher :IDisposable
	{
		private readonly IServerProvider _serverProvider;
		private readonly IDispatcherService _dispatcherService;
		private readonly ChangeNotificationWrapper _serversNotifications;
		private readonly object _syncRoot = new object();

		public DuplicateServerConnectionsWatcher(IServerProvider serverProvider, IDispatcherService dispatcherService)
		{
			_serverProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
			_dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

			_serversNotifications = new ChangeNotificationWrapper(serverProvider.Servers);
			Check(serverProvider.Servers.Where(s => s.ServerState == ServerState.Connected));
			_serversNotifications.CollectionItemPropertyChanged += Server_PropertyChanged;
		}

		private void Server_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != nameof(IServer.ServerState))
				return;

			if (!(sender is IServer server))
				return;

			// One lock serializes checks coming from change notifications.
			lock (_syncRoot)
			{
				if(server.ServerState == ServerState.Connected) 
					Check(new []{server});
			}
		}

		private void Check(IEnumerable<IServer> servers)
		{
			// Takes a snapshot of connected servers for each check. Removal is deferred to the
			// dispatcher, so a server flagged earlier in this loop is still in the snapshot.
			var allServers = _serverProvider.Servers.Where(s => s.ServerState == ServerState.Connected).ToArray();
			foreach (var server in servers)
			{
				var otherServers = allServers.Where(s => s != server).ToArray();
				// The server being checked is the one removed, not the one it matches.
				if (!server.CheckForDuplicates(otherServers)) continue;
				_dispatcherService.BeginInvokeIfRequired(() =>
				{
					_serverProvider.RemoveServer(server.Marker);
					server.Disconnect();
				});
			}
		}

		public void Dispose()
		{
			_serversNotifications.CollectionItemPropertyChanged -= Server_PropertyChanged;
			_serversNotifications.UnsubscribeFromAllEvents();
		}
	}
}
