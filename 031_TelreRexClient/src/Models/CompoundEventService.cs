/*
 * Collects the distinct compound-event analytics objects of the provider's servers. It also raises
 * one ServerStateChanged event whenever any server's ServerState property changes. A Catel
 * ChangeNotificationWrapper over the server collection delivers those item property changes, and
 * Dispose detaches the handler from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.Data;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
///     Сервис, позволяющий получить составные события
/// </summary>
public class CompoundEventService : ICompoundEventService, IDisposable
{
	private IServerProvider ServerProvider { get; }

	private ChangeNotificationWrapper ChangeServersNotificationWrapper { get; }

	/// <inheritdoc />
	public event EventHandler ServerStateChanged;

	public CompoundEventService(IServerProvider serverProvider)
	{
		ServerProvider = serverProvider;
		ChangeServersNotificationWrapper = new ChangeNotificationWrapper(ServerProvider.Servers);
		ChangeServersNotificationWrapper.CollectionItemPropertyChanged += ChangeServersNotificationWrapperCollectionItemPropertyChanged;
	}

	private void ChangeServersNotificationWrapperCollectionItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Other server property changes are ignored, and the event carries no server, so listeners
		// must query again to see what changed.
		if (e.PropertyName == nameof(IServer.ServerState))
			ServerStateChanged?.Invoke(this, EventArgs.Empty);
	}

	/// <inheritdoc />
	public IEnumerable<ICompoundEvents> GetAllActiveRecognizers()
	{
		// Servers without analytics or without compound events are skipped, and Distinct keeps one
		// entry when several servers share the same object.
		return
			ServerProvider.Servers.Where(x => x.Analytics?.CompoundEvents != null).Select(x => x.Analytics?.CompoundEvents)
				.Distinct();
	}

	public void Dispose()
	{
		ChangeServersNotificationWrapper.CollectionItemPropertyChanged -= ChangeServersNotificationWrapperCollectionItemPropertyChanged;
	}
}
