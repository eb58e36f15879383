/*
 * Finds the server-conditions managers of the provider's servers in three ways: by server marker,
 * for every server, or for servers running an analyzer channel fed by one of the given channels.
 * Both list methods share one pipeline that skips servers without conditions and removes duplicate
 * managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <inheritdoc cref="IConditionsService" />
public sealed class ConditionsService : IConditionsService
{
	private IServerProvider ServerProvider { get; }

	public ConditionsService(IServerProvider serverProvider)
	{
		ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
	}

	/// <inheritdoc />
	public IServerConditions TryGetManager(Marker serverMarker)
	{
		// A null marker returns null without asking the provider.
		if (serverMarker == null) return null;

		return ServerProvider.FindServer(serverMarker)?.Analytics?.ServerConditions;
	}

	/// <inheritdoc />
	public IEnumerable<IServerConditions> GetAllActiveManagers()
	{
		return GetSelectedManagers(_ => true);
	}

	/// <inheritdoc />
	public IEnumerable<IServerConditions> GetActiveManagers(IEnumerable<IServerChannel> channels)
	{
		// Null channels are skipped. The sequence is enumerated again for each analyzer channel of
		// each server.
		return GetSelectedManagers(x => HasMatchingChannel(x, channels.Where(c => c != null)));
	}

	private static bool HasMatchingChannel(IServer server, IEnumerable<IServerChannel> channels)
	{
		// A server matches when one of its analyzer channels has an ExternalSource equal to a
		// given channel's Marker; for example, an analyzer sourced from channel A matches a list
		// containing A.
		return server.Channels
			.OfType<IAnalyzer>()
			.Any(sc => channels.Any(c => c.Marker == sc.ExternalSource));
	}

	private IEnumerable<IServerConditions> GetSelectedManagers(Func<IServer, bool> filter)
	{
		return ServerProvider.Servers
			.Where(x => x.Analytics?.ServerConditions != null)
			.Where(filter)
			.Select(x => x.Analytics?.ServerConditions)
			.Distinct();
	}
}
