/*
 * Collects code alarm events for a set of tracked channels by asking every code recognizer built
 * for those channels. GetCodeAlarmsAsync copies the generic search request into a code-specific
 * one, starts one two-step lookup per recognizer, then merges all returned lists into one list
 * without null entries. The injected factory is the only state and is invoked again on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using Catel.Data;

using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels
{
	public class CodeAssistant : IAlarmEventAssistant
	{
		/// <summary>
		/// Factory that turns server channels into the recognizers to query; it is never null after
		/// construction.
		/// </summary>
		private readonly Func<IEnumerable<IServerChannel>, IEnumerable<ICodeRecognition>> _recognizers;

		public CodeAssistant(Func<IEnumerable<IServerChannel>, IEnumerable<ICodeRecognition>> recognizers)
		{
			_recognizers = recognizers ?? throw new ArgumentNullException(nameof(recognizers));
		}

		public IEnumerable<ICodeSearch> GetCodeRecognition(IEnumerable<IServerChannel> channels)
		{
			return _recognizers.Invoke(channels);
		}

		/// <summary>
		/// The same request object is shared by all recognizers; for example, three recognizers
		/// yield three lookups whose event lists are concatenated.
		/// </summary>
		public async Task<IReadOnlyList<AlarmEvent>> GetCodeAlarmsAsync(FindAlarmEventsRequestBase request, IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken)
		{
			var serverChannels = channels.Select(x => x.Channel);
			var codeRecognitions = _recognizers.Invoke(serverChannels);

			var castRequest = new FindCodeAlarmEventsRequest()
			{
				StartTime = request.StartTime,
				EndTime = request.EndTime,
				Count = request.Count,
				Markers = request.Markers,
				CodesIds = request.CodesIds,
				ConditionsIds = request.ConditionsIds,
				OrderByDescending = request.OrderByDescending,
			};

			// Each lookup's list is flattened, and null events are dropped before the result is
			// returned.
			return (await codeRecognitions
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
		/// Searches first for matching event ids, then fetches the full events for exactly those
		/// ids.
		/// </summary>
		private static async Task<IReadOnlyList<CodeAlarmEvent>> GetAlarmEventsAsync(ICodeRecognition codeRecognition, FindCodeAlarmEventsRequest request, CancellationToken cancellationToken)
		{
			var findResponse = await codeRecognition.FindAlarmEventsAsync(request, cancellationToken);
			var getRequest = new GetCodeAlarmEventsRequest(findResponse.Ids);

			var alarmResponse = await codeRecognition.GetAlarmEventsAsync(getRequest, cancellationToken);
			return alarmResponse.Appearances;
		}
	}
}
