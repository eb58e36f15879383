/*
 * Keeps one connector per server in the provider's collection. Connectors are created through the
 * factory and started when servers appear, and are removed and disposed when servers go. Start
 * must be called to create connectors for the servers already present and to begin following
 * collection changes. Dispose stops following changes and disposes every connector.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Catel.Data;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
public class ServersManager : NotifyObject, IServersManager
{
	public ServersManager(IServerProvider serverProvider, IServerConnectorFactory serverConnectorFactory)
	{
		ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
		ServerConnectorFactory = serverConnectorFactory ?? throw new ArgumentNullException(nameof(serverConnectorFactory));

		// The wrapper is created here but only subscribed in Start, so no connectors exist before
		// Start runs.
		_serversChangeWrapper = new ChangeNotificationWrapper(ServerProvider.Servers);
	}

	public void Start()
	{
		AddServers(ServerProvider.Servers);
		_serversChangeWrapper.CollectionChanged += Servers_CollectionChanged;
	}

	public void Dispose()
	{
		_serversChangeWrapper.CollectionChanged -= Servers_CollectionChanged;
		_serversChangeWrapper.UnsubscribeFromAllEvents();
		ClearConnectors();
	}

	private IServerProvider ServerProvider { get; }
	private IServerConnectorFactory ServerConnectorFactory { get; }

	private void Servers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action) {
		case NotifyCollectionChangedAction.Add:
			var addedServers = e.NewItems!.Cast<IServer>();
			AddServers(addedServers);
			break;
		case NotifyCollectionChangedAction.Remove:
			var removedServers = e.OldItems!.Cast<IServer>();
			RemoveServers(removedServers);
			break;
		case NotifyCollectionChangedAction.Replace:
			// The replaced servers' connectors are dropped and the new servers get their own.
			RemoveServers(e.OldItems!.Cast<IServer>());
			AddServers(e.NewItems!.Cast<IServer>());
			break;
		// Move keeps the same servers, so connectors are left unchanged.
		case NotifyCollectionChangedAction.Move:
			break;
		// Reset carries no item lists, so every connector is dropped and the set is rebuilt from
		// the provider's current Servers.
		case NotifyCollectionChangedAction.Reset:
			ClearConnectors();
			AddServers(ServerProvider.Servers);
			break;
		default:
			// Any unrecognised action throws.
			throw new ArgumentOutOfRangeException();
		}
	}

	private void AddServers(IEnumerable<IServer> newServers)
	{
		// ToArray creates the connectors once, so the instances stored are the ones started. A
		// lazy Select would build a second set in the foreach. Connectors are stored before they
		// start connecting.
		var newConnectors = newServers.Select(ServerConnectorFactory.CreateServerConnector).ToArray();
		_servers.AddRange(newConnectors);
		foreach (var connector in newConnectors) {
			connector.StartConnecting();
		}
	}

	private void RemoveServers(IEnumerable<IServer> oldServers)
	{
		// Connectors are matched to removed servers by their Server property. The matches are
		// copied to an array because RemoveConnector changes _servers.
		var hashSet = new HashSet<IServer>(oldServers);
		var olds = _servers.Where(s => hashSet.Contains(s.Server)).ToArray();
		foreach (var server in olds) {
			RemoveConnector(server);
		}
	}

	private void RemoveConnector(IServerConnector connector)
	{
		_servers.Remove(connector);
		connector.Dispose();
	}

	private void ClearConnectors()
	{
		// The copy lets RemoveConnector remove items from _servers while the loop runs.
		foreach (var connector in _servers.ToArray()) {
			RemoveConnector(connector);
		}
	}

	private readonly ChangeNotificationWrapper _serversChangeWrapper;
	private readonly List<IServerConnector> _servers = new List<IServerConnector>();
}
}
