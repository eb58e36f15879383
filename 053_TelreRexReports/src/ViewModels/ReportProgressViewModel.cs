/*
 * Collects people-counter results for a report request by fanning out per requested channel, then
 * per analytics server reachable from that channel, and flattening everything into one list tagged
 * with the requested channel. A single Lifetime owned by the instance supplies the token passed to
 * every load. CancelCommand disposes that Lifetime, and the command's availability follows
 * IsCancellationRequested on its token.
 */
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Reports.ViewModels
{
	public class ReportProgressViewModel : ViewModelBase
    {
        public ReportProgressViewModel(
            IAnalyticsLinkService linkService)
        {
            LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));

            CancelCommand = new Command(
                CancelGetEventsCounter,
                () => !IsCancellationRequested);
        }

        private IAnalyticsLinkService LinkService { get; }

        public bool IsCancellationRequested => _lifetime.Token.IsCancellationRequested;

        public Command CancelCommand { get; }

        /// <summary>
        /// Starts one per-channel load for each entry in reportRequest.Channels, hands them to
        /// LoadManyAssistant with the shared token and concatenates the per-channel lists;
        /// ConfigureAwait(false) lets the rest run off the UI thread.
        /// </summary>
        public async Task<IReadOnlyList<PeopleCounterChannelReport>> GetEventsCountersAsync(PeopleCounterReportRequest reportRequest)
        {
            return
                (await LoadManyAssistant.LoadAsync(reportRequest.Channels.Select(c => GetEventCounterOnChannelAsync(reportRequest, c, _lifetime.Token)), _lifetime.Token).ConfigureAwait(false))
                .SelectMany(x => x)
                .ToList();
        }

        /// <summary>
        /// Analyzers for the channel are grouped by their server's analytics object, groups lacking
        /// analytics or a ReportsBuilder are dropped, and each remaining group sends one request
        /// carrying only its first analyzer: three analyzers on two servers give two requests.
        /// Every result is labelled with the requested channel, not the analyzer.
        /// </summary>
        private async Task<IReadOnlyList<PeopleCounterChannelReport>> GetEventCounterOnChannelAsync(PeopleCounterReportRequest reportRequest, IServerChannel reportRequestChannel, CancellationToken cancellationToken)
        {
            return (await LoadManyAssistant.LoadAsync(
                LinkService.GetAllAnalyzersVeryVeryBad(reportRequestChannel)
                    .GroupBy(x => x.Server.Analytics)
                    .Where(x => x.Key?.ReportsBuilder != null)
                    .Select(x => x.Key.ReportsBuilder.GetPeopleCounterReportAsync(GetRequest(reportRequest, new[] { x.First() }), cancellationToken)).InCompletionOrder(), cancellationToken).ConfigureAwait(false))
                .SelectMany(x => x.Results)
                .Select(x => new PeopleCounterChannelReport
                {
                    Channel = reportRequestChannel,
                    Result = x.Result,
                })
                .ToList();
        }

        /// <summary>
        /// Copies the time range and interval from the caller's request but replaces Channels with
        /// the given list.
        /// </summary>
        private static PeopleCounterReportRequest GetRequest(PeopleCounterReportRequest reportRequest, IReadOnlyList<IServerChannel> analyzers)
        {
            return new PeopleCounterReportRequest
            {
                StartTime = reportRequest.StartTime,
                EndTime = reportRequest.EndTime,
                Interval = reportRequest.Interval,
                Channels = analyzers
            };
        }

		public void CancelGetEventsCounter()
        {
            _lifetime.Dispose();
        }

        private readonly Lifetime _lifetime = new Lifetime();
    }
}
