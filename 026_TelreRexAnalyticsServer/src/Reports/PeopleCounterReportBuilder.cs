/*
 * Builds people-counter reports: for each requested channel it steps day by day from the start
 * date to the end time and asks the events service for a counter report for each server channel
 * whose marker matches. Each day's per-hour counts are flattened, then either kept as they are or
 * summed into a single daily entry, depending on the mapping function that the public method
 * supplies. Channels that produce no entries are left out of the response. Requests use a
 * 15-second timeout and parameters built from the server's address and user.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.AnalyticsServer.Reports
{
    class PeopleCounterReportBuilder
    {
        #region Private constants

        /// <summary>
        /// Used only by GetCounterReportAsync, once for each channel per day requested.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(15);

        #endregion

        #region Private properties

        private AnalyticsServer Server { get; }

        private AnalyticServiceHttp HttpService { get; }

	#endregion

        #region Public methods

        public PeopleCounterReportBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
        {
            Server = server ?? throw new ArgumentNullException("server"); ;
            HttpService = httpService ?? throw new ArgumentNullException("httpService");
        }

        public Task<PeopleCounterReportResponse> GetPeopleCounterReportAsync(PeopleCounterReportRequest request, CancellationToken cancellationToken)
        {
            return GetReportAsync(request, MapHourlyReport, cancellationToken);
        }

	    // интервал дни 
        public Task<PeopleCounterReportResponse> GetPeopleCounterReportIntervalDayAsync(PeopleCounterReportRequest request, CancellationToken cancellationToken)
        {
            return GetReportAsync(request, MapDailyReport, cancellationToken);
        }

        /// <summary>
        /// The map function sets the report's shape: MapHourlyReport keeps every hour, and
        /// MapDailyReport collapses each day's hours into one entry.
        /// </summary>
        private async Task<PeopleCounterReportResponse> GetReportAsync(
            PeopleCounterReportRequest request, 
            Func<IReadOnlyList<HourCount>, IEnumerable<HourCount>> map, 
            CancellationToken cancellationToken)
        {
            var reports = new List<PeopleCounterChannelReport>(request.Channels.Count);
            foreach (var requestChannel in request.Channels)
            {
                // Days start at midnight of the start date and run while that midnight is at or
                // before EndTime. For example, a start of day 1 at 10:00 and an end of day 3 at
                // 08:00 gives three daily queries, for days 1, 2 and 3.
                var time = request.StartTime.Date;
                var channelResults = new List<HourCount>();

                while (time <= request.EndTime)
                {
                    // Cancellation is checked once per day, before that day's requests are made.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Keeps a fixed copy of the day for the Select lambda, separate from the loop
                    // variable that is advanced below.
                    var currentDate = time;
                    // More than one server channel may share the requested marker; a report is
                    // requested for each match, and all their results for the day are combined. If
                    // nothing matches, no request is sent for that day.
                    var results =
                        await Server.Channels.Where(c => c.Marker == requestChannel.Marker)
                            .Select(x => GetCounterReportAsync(x.ChannelID, currentDate, cancellationToken))
                            .InCompletionOrder()
                            .LoadAsync(cancellationToken).ConfigureAwait(false);

                    var processedResults = ProcessResults(results);
                    var hours = map.Invoke(processedResults);
                    channelResults.AddRange(hours);
                    time = time.AddDays(1);
                }

                // A channel whose days all returned nothing is left out of the report entirely.
                if (channelResults.Count > 0)
                {
                    reports.Add(new PeopleCounterChannelReport
                    {
                        Result = channelResults,
                        Channel = requestChannel,
                    });
                }
            }

            return new PeopleCounterReportResponse { Results = reports };
        }

        private static IEnumerable<HourCount> MapHourlyReport(IReadOnlyList<HourCount> byHourResults)
        {
	        return byHourResults;
        }

        private static IEnumerable<HourCount> MapDailyReport(IReadOnlyList<HourCount> byHourResults)
        {
	        // An empty day yields nothing, so SquashHours, which indexes the first item, never
	        // gets an empty list.
	        if (byHourResults.Count < 1)
	        {
                yield break;
	        }

            yield return SquashHours(byHourResults);
        }

        /// <summary>
        /// The day comes from the first entry, and ins and outs are summed over all entries. For
        /// example, 09:00 with 3 in and 1 out plus 10:00 with 2 in and 4 out gives midnight of that
        /// day with 5 in and 5 out.
        /// </summary>
        private static HourCount SquashHours(IReadOnlyList<HourCount> byHourResults)
        {
            var first = byHourResults[0];
            var date = first.Hour.Date;
            var summaryIn = byHourResults.Sum(x => x.InsOuts.Ins);
            var summaryOut = byHourResults.Sum(x => x.InsOuts.Outs);
            return new HourCount
            {
                Hour = date,
                InsOuts = new InsOutsCounter(summaryIn, summaryOut),
            };
        }

        /// <summary>
        /// Flattens every report's interval results in list order, mapping each interval's start
        /// time and in and out counts to one HourCount.
        /// </summary>
        private static IReadOnlyList<HourCount> ProcessResults(IReadOnlyList<CounterReport> results)
        {
            return results
                .SelectMany(x => x.Results)
                .Select(x => new HourCount
                {
                    Hour = x.IntervalFrom,
                    InsOuts = new InsOutsCounter(x.IntervalInCount, x.IntervalOutCount),
                })
                .ToList();
        }

        /// <summary>
        /// Builds its parameters directly from ServerUri and ServerUser rather than through
        /// AuthServerParameter, and sends the channel ID as a string.
        /// </summary>
        private Task<CounterReport> GetCounterReportAsync(int channelID, DateTime date, CancellationToken cancellationToken)
        {
            var parameters = new RequestParameters
            {
                ServerAddress = Server.ServerUri,
                Timeout = RequestTimeout,
                User = Server.ServerUser
            };
            return HttpService.Events.GetCounterReportAsync(date, channelID.ToString(), parameters, cancellationToken);
        }

        #endregion
    }
}
