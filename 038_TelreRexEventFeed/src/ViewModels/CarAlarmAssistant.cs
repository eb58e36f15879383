/*
 * Collects car-alarm events from every car recognizer behind a set of channels. The injected
 * factory turns server channels into recognizers. GetCarAlarmsAsync queries all of them with one
 * copy of the request and merges whatever comes back. GetCarRecognition exposes the same factory,
 * so callers reach the recognizers through the same channel-to-recognizer mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels;

/// <summary>
/// Представляет службу событий об автомобиле.
/// </summary>
public class CarAlarmAssistant : ICarAlarmEventAssistant
{
	private readonly Func<IEnumerable<IServerChannel>, IEnumerable<ICarRecognition>> _recognizers;

	public CarAlarmAssistant(Func<IEnumerable<IServerChannel>, IEnumerable<ICarRecognition>> recognizers)
	{
		_recognizers = recognizers ?? throw new ArgumentNullException(nameof(recognizers));
	}

	public IEnumerable<ICarRecognition> GetCarRecognition(IEnumerable<IServerChannel> channels)
	{
		return _recognizers(channels);
	}

	public async Task<IReadOnlyList<AlarmEvent>> GetCarAlarmsAsync(FindCarAlarmEventsRequest request,
		IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken)
	{
		var serverChannels = channels.Select(x => x.Channel);
		var recognizers = _recognizers(serverChannels);

		// Only these seven fields are carried into the copy, and that single copy is shared by
		// every recognizer query started below.
		var castRequest = new FindCarAlarmEventsRequest
		{
			StartTime = request.StartTime,
			EndTime = request.EndTime,
			Count = request.Count,
			Markers = request.Markers,
			TraceIds = request.TraceIds,
			ConditionsIds = request.ConditionsIds,
			OrderByDescending = request.OrderByDescending
		};

		// Results are taken in completion order, so alarms from a faster recognizer come first.
		// The per-recognizer lists are then flattened into one list, and null entries are removed.
		return (await recognizers
			.Select(x => GetAlarmEventsAsync(x, castRequest, cancellationToken))
			.InCompletionOrder()
			.LoadAsync(cancellationToken)
			.ConfigureAwait(false))
			.ToList()
			.SelectMany(x => x)
			.Where(x => x != null)
			.ToList();
	}

	/// <summary>
	/// Each recognizer needs two calls: the first search returns only event IDs, and the second
	/// fetches the alarm appearances for those IDs.
	/// </summary>
	private static async Task<IReadOnlyList<CarAlarmEvent>> GetAlarmEventsAsync(ICarRecognition carRecognition,
		FindCarAlarmEventsRequest request,
		CancellationToken cancellationToken)
	{
		var eventQuery = await carRecognition.FindAlarmEventsAsync(request, cancellationToken);

		var alarmsRequest = new GetCarAlarmEventsRequest(eventQuery.Ids);
		var alarmsResponse = await carRecognition.GetAlarmEventsAsync(alarmsRequest, cancellationToken);

		return alarmsResponse.Appearances;
	}
}
