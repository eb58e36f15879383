using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Owns one connector per server listed by the provider and keeps them in step with that list.
/// </summary>
public class ServersManager : NotifyObject, IServersManager
{
	private IServerProvider ServerProvider { get; }
	private IServerConnectorFactory ServerConnectorFactory { get; }

	private readonly List<IServerConnector> _connectors = new();

	public ServersManager(IServerProvider serverProvider, IServerConnectorFactory serverConnectorFactory)
	{
		ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
		ServerConnectorFactory = serverConnectorFactory ?? throw new ArgumentNullException(nameof(serverConnectorFactory));
	}

	public void Start()
	{
		// Existing servers are added before subscribing, so each server gets exactly one
		// connector.
		AddServers(ServerProvider.Servers);
		((INotifyCollectionChanged)ServerProvider.Servers).CollectionChanged += Servers_CollectionChanged;
	}

	public void Dispose()
	{
		((INotifyCollectionChanged)ServerProvider.Servers).CollectionChanged -= Servers_CollectionChanged;
		ClearConnectors();
	}

	private void Servers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				// Add and Remove always carry items, hence the null-forgiving operators.
				var newServers = e.NewItems!.Cast<IServer>();
				AddServers(newServers);
				break;
			case NotifyCollectionChangedAction.Remove:
				var oldServers = e.OldItems!.Cast<IServer>();
				RemoveServers(oldServers);
				break;
			case NotifyCollectionChangedAction.Replace:
				// The replaced servers' connectors are dropped and the new servers get their own.
				RemoveServers(e.OldItems!.Cast<IServer>());
				AddServers(e.NewItems!.Cast<IServer>());
				break;
			case NotifyCollectionChangedAction.Move:
				break;
			case NotifyCollectionChangedAction.Reset:
				// Reset carries no items, so all connectors are disposed and rebuilt from the
				// current list.
				ClearConnectors();
				AddServers(ServerProvider.Servers);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void AddServers(IEnumerable<IServer> newServers)
	{
		var connectors = newServers.Select(ServerConnectorFactory.CreateServerConnector)
			.ToArray();

		// Connectors are stored before any starts, so a reentrant change already finds them in the
		// list.
		_connectors.AddRange(connectors);

		foreach (var connector in connectors)
		{
			connector.StartConnecting();
		}
	}

	private void RemoveServers(IEnumerable<IServer> oldServers)
	{
		var oldServerSet = new HashSet<IServer>(oldServers);
		// Matches connectors to removed servers by reference or equality of the server objects.
		var connectorsToRemove = _connectors.Where(connector => oldServerSet.Contains(connector.Server)).ToArray();
		foreach (var connector in connectorsToRemove)
		{
			RemoveConnector(connector);
		}
	}

	private void RemoveConnector(IServerConnector connector)
	{
		_connectors.Remove(connector);

		connector.Dispose();
	}

	private void ClearConnectors()
	{
		// Iterate over a copy because RemoveConnector changes the list.
		foreach (var connector in _connectors.ToArray())
		{
			RemoveConnector(connector);
		}
	}
}
