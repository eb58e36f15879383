/*
 * Exposes the QR-based COVID verification analytics of the provider's servers through the shared
 * analytics base class. The selector picks each server's CovidVerification builder, and the three
 * public methods hand it to base helpers for a lookup by server marker, a list of all active
 * recognizers, and a list of those tied to given channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <inheritdoc cref="ICovidVerificationService" />
public sealed class CovidVerificationService : AnalyticsServiceBase<ICovidVerification, QrVerificationDetectorModule>,
	ICovidVerificationService
{
	private IServerProvider ServerProvider { get; }

	/// <inheritdoc />
	protected override ICovidVerification BuilderSelector(IServer server)
	{
		// A null server yields null rather than throwing.
		if (server is null)
		{
			return null;
		}

		return server.Analytics?.CovidVerification;
	}

	public CovidVerificationService(IServerProvider serverProvider)
	{
		ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
	}

	/// <inheritdoc />
	public ICovidVerification TryGetCodeRecognition(Marker serverMarker)
		=> TryGetBuilder(serverMarker, ServerProvider);

	/// <inheritdoc />
	public IEnumerable<ICovidVerification> GetAllActiveRecognizers()
		=> GetActiveRecognizersInternal(ServerProvider, _ => true);

	/// <inheritdoc />
	public IEnumerable<ICovidVerification> GetActiveRecognizers(IEnumerable<IServerChannel> channels)
	{
		// The channels are copied once because the filter may run once per server; nulls are
		// dropped at each use.
		var channelList = channels.ToList();

		return GetActiveRecognizersInternal(ServerProvider, x => HasMatchingChannel(x, channelList.Where(c => c != null)));
	}
}
