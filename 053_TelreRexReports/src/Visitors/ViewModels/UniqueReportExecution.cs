/*
 * Finds one report builder for a visitors report request and forwards both the availability check
 * and the report fetch to it. When no builder is found, CanExecuteAsync returns false and
 * ExecuteAsync returns null instead of throwing.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public class UniqueReportExecution
    {
        private IAnalyticsLinkService LinkService { get; }

        public UniqueReportExecution(IAnalyticsLinkService linkService)
        {
            LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));
        }

        public async Task<bool> CanExecuteAsync(VisitorsReportRequest reportRequest, CancellationToken cancellationToken)
        {
            IReportBuilder? builder = GetReportBuilder(reportRequest);
            if (builder is null)
            {
                return false;
            }

            return await builder
                .CanGetVisitorsReportAsync(reportRequest, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task<UniquePersonReportResponse?> ExecuteAsync(VisitorsReportRequest reportRequest, CancellationToken cancellationToken)
        {
            IReportBuilder? builder = GetReportBuilder(reportRequest);
            if (builder is null)
            {
                return null;
            }

            return await builder
                .GetVisitorsReportAsync(reportRequest, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Gathers analyzers for every requested channel from the link service and drops
        /// duplicates. It then takes each distinct non-null Server.Analytics in first-seen order
        /// and returns the first non-null ReportsBuilder among them. A request that spans several
        /// analytics servers therefore uses only one builder.
        /// </summary>
        private IReportBuilder? GetReportBuilder(VisitorsReportRequest reportRequest)
        {
            return reportRequest.Channels
                .SelectMany(x => LinkService.GetAllAnalyzersVeryVeryBad(x))
                .Distinct()
                .ToList()
                .GroupBy(x => x.Server.Analytics)
                .Select(x => x.Key)
                .Where(x => x is not null)
                .Select(x => x.ReportsBuilder)
                .FirstOrDefault(x => x is not null);
        }
    }
}
