/*
 * Builds a heat map report by querying every channel of a request concurrently and filling one
 * shared HeatMapReport as each channel's result comes in. The report is returned once
 * WhenAnyCompletedAsync over the channel tasks finishes. IsSearchInProgress stays true until a
 * continuation on WhenAll clears it, so channels that finish later can still be added after the
 * report is returned. Each channel query maps the client request onto the SDK request. It answers
 * with an empty channel report when the server no longer lists that channel's marker, and
 * otherwise turns each returned interval and its intensity matrix into a HeatMapReportInterval.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.Play.Decoding.HeatMap;
using TelreRex.UICommon;
using AnalyticsHeatMapIntervalReport = TelreRex.Analytics.SDK.HeatMapIntervalReport;

namespace TelreRex.AnalyticsServer.Reports
{
    public class HeatMapReportBuilder
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromMinutes(3);
        
        private AnalyticsServer Server { get; }
        private AnalyticServiceHttp HttpService { get; }

        public HeatMapReportBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        }
        
        public async Task<HeatMapReport> GetHeatMapReportAsync(HeatMapReportRequest request, CancellationToken cancellationToken)
        {
            // Cast throws InvalidCastException while the tasks are built if any channel is not an
            // AnalyticsChannel.
            var channels = request.Channels.Cast<AnalyticsChannel>();
            var report = new HeatMapReport { IsSearchInProgress = true, InitialReportRequest = request };
            var tasks = channels.Select(async channel =>
            {
                var channelReport = await GetHeatMapChannelReport(request, channel, cancellationToken).ConfigureAwait(false);
                // Channels without data are never added, so the report only lists channels that
                // returned something.
                if (channelReport.IsEmptyData())
                    return;
                
                report.AddReport(channelReport);
            }).ToList();
            // Every per-channel task is handed to TaskWatcher, because no code awaits the tasks
            // that finish after the method returns.
            tasks.ForEach(task => TaskWatcher.Watch(task, "request for heat map report on one channel failed"));
            
            TaskWatcher.Watch(Task.WhenAll(tasks).ContinueWith(task => report.IsSearchInProgress = false, cancellationToken), "awaiting all requests for heat map failure");

            await tasks.WhenAnyCompletedAsync().ConfigureAwait(false);
            return report;
        }

        private async Task<HeatMapChannelReport> GetHeatMapChannelReport(HeatMapReportRequest request, AnalyticsChannel channel, CancellationToken cancellationToken)
        {
            // DaysOfWeek is narrowed to byte and reinterpreted as the SDK enum, so both enums must
            // share the same bit values.
            var req = new Analytics.SDK.HeatMapReportRequest
            {
                ChannelID = channel.ChannelID.ToString(),
                DaysOfWeek = (global::TelreRex.Analytics.SDK.DaysOfWeek)(byte)request.DaysOfWeek,
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                Period = request.Period,
                StartTimeOfDay = request.StartTimeOfDaty,
                EndTimeOfDay = request.EndTimeOfDaty
            };
            // Cancellation is checked before any network work is started.
            cancellationToken.ThrowIfCancellationRequested();
            
            // Сервера может не быть если идет удаление или переустановка сервера на клиенте
            if (Server.Channels.All(serverChannel => serverChannel.Marker != channel.Marker))
                return new HeatMapChannelReport(channel.ExternalSource, request);
            
            // Parameters are built here with a three-minute timeout rather than the twenty-second
            // timeout the event search uses.
            var parameters = new RequestParameters
            {
                ServerAddress = Server.ServerUri,
                Timeout = RequestTimeout,
                User = Server.ServerUser
            };
            var response = HttpService.Events.GetHeatMapReportAsync(req, parameters, cancellationToken);
            var report = new HeatMapChannelReport(channel.ExternalSource, request);
            foreach (var analyticsReport in (await response.ConfigureAwait(false)).Results)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var matrix = analyticsReport.IntensityMatrix;
                // An interval without an intensity matrix is still added, with null data, and its
                // ignored and no-data flags are copied as received.
                var heatMapData = matrix != null ? new HeatMapData(matrix.Data, matrix.Width, matrix.Height) : null;
                var reportInterval = new HeatMapReportInterval(analyticsReport.StartDateTime, analyticsReport.EndDateTime, heatMapData)
                {
                    IsIgnoreByRequest = analyticsReport.IgnoredByRequest,
                    IsNoData = analyticsReport.IsNoData
                };
                report.AddInterval(reportInterval);
            }
            
            return report;
        }
    }
}
