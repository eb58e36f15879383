/*
 * Exposes the code-recognition analytics of the provider's servers through a shared analytics base
 * class. This class supplies only the server provider and a selector that picks each server's
 * CodeRecognition builder. Its three public methods hand these to base helpers: one looks up a
 * builder by server marker, one lists all active recognizers, and one lists recognizers tied to
 * given channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <inheritdoc cref="ICodeRecognitionService" />
public sealed class CodeRecognitionService : AnalyticsServiceBase<ICodeRecognition, CodeDetectorModule>, ICodeRecognitionService
{
	private IServerProvider ServerProvider { get; }

	/// <inheritdoc />
	protected override ICodeRecognition BuilderSelector(IServer server)
	{
		// A null server yields null rather than throwing.
		if (server is null)
		{
			return null;
		}

		return server.Analytics?.CodeRecognition;
	}

	public CodeRecognitionService(IServerProvider serverProvider)
	{
		ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
	}

	/// <inheritdoc />
	public ICodeRecognition TryGetCodeRecognition(Marker serverMarker)
		=> TryGetBuilder(serverMarker, ServerProvider);

	/// <inheritdoc />
	public IEnumerable<ICodeRecognition> GetAllActiveRecognizers()
		=> GetActiveRecognizersInternal(ServerProvider, _ => true);

	/// <inheritdoc />
	public IEnumerable<ICodeRecognition> GetActiveRecognizers(IEnumerable<IServerChannel> channels)
	{
		// The channels are copied once because the filter below may run once per server; null
		// entries are dropped at each use.
		var channelList = channels.ToList();

		return GetActiveRecognizersInternal(ServerProvider, x => HasMatchingChannel(x, channelList.Where(c => c != null)));
	}
}
