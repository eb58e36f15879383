/*
 * Fetches a heat map report by splitting one request across report builders. Each requested
 * channel is expanded into its analyzers through the analytics link service. Analyzers whose
 * server has no reports builder are dropped, and the rest are grouped by builder. One cloned
 * request per builder, limited to that builder's channels, is sent, and all run concurrently.
 * Non-empty results are linked into one LinkedHeatMapReport, which the returned model wraps.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.Reports.HeatMaps;

internal class HeatMapRequestSender
{
    private IAnalyticsLinkService AnalyticsLinkService { get; }

    public HeatMapRequestSender(IAnalyticsLinkService analyticsLinkService)
    {
        this.AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
    }

    public async Task<HeatMapReportModel> GetHeatMapReportModelAsync(
        HeatMapReportRequest request,
        CancellationToken cancellationToken)
    {
        var resultReports = new LinkedHeatMapReport();

        var tasks = request.Channels
            .SelectMany(x => AnalyticsLinkService.GetAllAnalyzersVeryVeryBad(x))
            .ToList()
            .Where(channel => channel.Server?.Analytics?.ReportsBuilder is not null)
            .GroupBy(channel => channel.Server.Analytics.ReportsBuilder)
            .ToList();

        // With no reachable builder, an empty model is returned without any remote call.
        if (tasks.Count == 0)
        {
            return HeatMapReportModel.CreateEmpty();
        }

        // If any builder call fails or is cancelled, the awaited WhenAll throws and no partial
        // model is returned.
        await Task.WhenAll(tasks.Select(channels =>
        {
            var serviceChannel = channels.Key;
            var channelsList = channels.ToList();
            // Cloning leaves the caller's request untouched while each builder gets only its own
            // channels.
            var req = request.Clone();
            req.Channels = channelsList;
            return InnerAction(serviceChannel, req);
        }).ToList()).ConfigureAwait(false);
        
        return new HeatMapReportModel(resultReports);

        async Task InnerAction(IReportBuilder s, HeatMapReportRequest req)
        {
            var report = await s.GetHeatMapReportAsync(req, cancellationToken).ConfigureAwait(false);

            // Null or channel-less reports are skipped, so they add no link to the combined
            // result.
            if (report == null || report.ChannelReports.Count <= 0)
            {
                return;
            }

            resultReports.AddLink(report);
        }
    }
}
