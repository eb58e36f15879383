/*
 * Collects verification alarm events for tracked channels by querying each verification service
 * built for those channels. GetCodeAlarmsAsync maps the generic search request onto a verification
 * request and starts one two-step lookup per service. It then merges the returned lists into one
 * list, skipping null events. The injected factory is the only stored state and is called anew on
 * every request, so the set of services follows the channels passed in.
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
	public class CovidAssistant : IAlarmEventAssistant
	{
		/// <summary>
		/// Factory mapping server channels to the verification services to query; the constructor
		/// rejects null.
		/// </summary>
		private readonly Func<IEnumerable<IServerChannel>, IEnumerable<ICovidVerification>> _recognizers;

		public CovidAssistant(Func<IEnumerable<IServerChannel>, IEnumerable<ICovidVerification>> recognizers)
		{
			_recognizers = recognizers ?? throw new ArgumentNullException(nameof(recognizers));
		}

		public IEnumerable<ICodeSearch> GetCodeRecognition(IEnumerable<IServerChannel> channels)
		{
			return _recognizers.Invoke(channels);
		}

		public async Task<IReadOnlyList<AlarmEvent>> GetCodeAlarmsAsync(FindAlarmEventsRequestBase request, IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken)
		{
			var serverChannels = channels.Select(x => x.Channel);
			var codeRecognitions = _recognizers.Invoke(serverChannels);

			// All fields are copied one to one from the base request, and the single instance is
			// shared by every service's lookup.
			var castRequest = new FindVerificationEventsRequest()
			{
				StartTime = request.StartTime,
				EndTime = request.EndTime,
				Count = request.Count,
				Markers = request.Markers,
				CodesIds = request.CodesIds,
				ConditionsIds = request.ConditionsIds,
				OrderByDescending = request.OrderByDescending,
			};

			// Results from all services are concatenated; null entries are removed before
			// returning.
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
		/// Finds matching verification event ids first, then requests the full events for those
		/// ids.
		/// </summary>
		private static async Task<IReadOnlyList<QrVerificationAlarmEvent>> GetAlarmEventsAsync(ICovidVerification codeRecognition, FindVerificationEventsRequest request, CancellationToken cancellationToken)
		{
			var findResponse = await codeRecognition.FindVerificationEventsAsync(request, cancellationToken);
			var getRequest = new GetVerificationEventsRequest(findResponse.Ids);

			var alarmResponse = await codeRecognition.GetAlarmEventsAsync(getRequest, cancellationToken);
			return alarmResponse.Appearances;
		}
	}
}
