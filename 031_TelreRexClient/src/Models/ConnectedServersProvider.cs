/*
 * Maintains EnabledServers, a read-only live view of the provider's servers that have an archive
 * and are Connected. The constructor seeds the view from the current servers. A
 * ChangeNotificationWrapper then reports additions, removals and resets of the server list, along
 * with ServerState changes of each server. The handlers update the backing collection under one
 * lock, and Dispose detaches them and the wrapper's subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Catel.Data;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <inheritdoc cref="IConnectedServersProvider" />
public class ConnectedServersProvider : NotifyObject, IConnectedServersProvider, IDisposable
{
	/// <summary>
	/// Serializes every change and lookup of _enabledServers across the list and state handlers.
	/// </summary>
	private readonly object _syncRoot = new();
	private readonly ChangeNotificationWrapper _serversNotifications;

	private readonly ObservableCollection<IServer> _enabledServers = new();

	private IServerProvider ServerProvider { get; }
	public ReadOnlyObservableCollection<IServer> EnabledServers { get; }

	public ConnectedServersProvider(IServerProvider serverProvider)
	{
		ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
		this.EnabledServers = new ReadOnlyObservableCollection<IServer>(this._enabledServers);

		AddServers(ServerProvider.Servers);

		_serversNotifications = new ChangeNotificationWrapper(ServerProvider.Servers);
		_serversNotifications.CollectionChanged += Servers_CollectionChanged;
		_serversNotifications.CollectionItemPropertyChanged += Server_PropertyChanged;
	}

	public IServer FindEnabledServer(Marker marker)
	{
		// Returns null when no enabled server has the marker.
		lock (_syncRoot) return this.EnabledServers.FirstOrDefault(ch => ch.Marker == marker);
	}

	private void AddServers(IEnumerable<IServer> servers)
	{
		lock (_syncRoot)
		{
			foreach (var server in servers)
			{
				AddServerIfNeed(server);
			}
		}
	}

	private void RemoveServers(IEnumerable<IServer> servers)
	{
		lock (_syncRoot)
		{
			foreach (var server in servers)
			{
				// Uses the same condition as adding, since a server that is not archived and
				// connected should not be in the list.
				if (server.Archive != null && server.ServerState == ServerState.Connected)
					this._enabledServers.Remove(server);
			}
		}
	}

	private void ClearAllServers()
	{
		lock (_syncRoot)
		{
			this._enabledServers.Clear();
		}
	}

	private void Server_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Only ServerState changes can move a server in or out of the enabled list.
		if (e.PropertyName == nameof(IServer.ServerState))
		{
			lock (_syncRoot)
			{
				if (sender is IServer server && server.Archive != null)
				{
					// Any state other than Connected removes the server; Remove does nothing when
					// it was not listed.
					if (server.ServerState == ServerState.Connected)
					{
						this._enabledServers.Add(server);
						return;
					}

					this._enabledServers.Remove(server);
				}
			}
		}
	}

	private void Servers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				var newItems = e.NewItems.Cast<IServer>();
				AddServers(newItems);
				break;
			case NotifyCollectionChangedAction.Remove:
				var oldItems = e.OldItems.Cast<IServer>();
				RemoveServers(oldItems);
				break;
			// On a reset the list is rebuilt from scratch using the provider's current servers.
			case NotifyCollectionChangedAction.Reset:
				ClearAllServers();
				AddServers(ServerProvider.Servers);
				break;
			// Replace and Move leave the enabled list unchanged; any other action throws.
			case NotifyCollectionChangedAction.Replace:
			case NotifyCollectionChangedAction.Move:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public void Dispose()
	{
		_serversNotifications.CollectionChanged -= Servers_CollectionChanged;
		_serversNotifications.CollectionItemPropertyChanged -= Server_PropertyChanged;
		// Also drops the wrapper's own subscriptions to the server list and items.
		_serversNotifications.UnsubscribeFromAllEvents();
	}

	/// <summary>
	/// Callers hold _syncRoot, so this check and add run under the lock.
	/// </summary>
	private void AddServerIfNeed(IServer server)
	{
		if (server.Archive != null && server.ServerState == ServerState.Connected)
			this._enabledServers.Add(server);
	}
}
