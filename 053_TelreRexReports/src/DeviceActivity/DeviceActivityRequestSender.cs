using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.Reports.DeviceActivity;

/// <summary>
/// Sends a device-activity request to each report builder that serves the requested channels'
/// analyzers, and links the replies into one model that fills as they arrive.
/// </summary>
internal class DeviceActivityRequestSender
{
    private IAnalyticsLinkService AnalyticsLinkService { get; }

    public DeviceActivityRequestSender(IAnalyticsLinkService analyticsLinkService)
    {
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
    }

    public async Task<DeviceActivityReportModel> GetDeviceActivityReportModelAsync(
        DeviceActivityReportRequest request,
        CancellationToken cancellationToken)
    {
        var resultReports = new LinkedDeviceActivityReport();

        var groups = request.Channels
            .SelectMany(x => AnalyticsLinkService.GetAllAnalyzersVeryVeryBad(x))
            .Where(channel => channel.Server?.Analytics?.ReportsBuilder is not null)
            .GroupBy(channel => channel.Server.Analytics.ReportsBuilder)
            .ToList();

        if (groups.Count == 0)
        {
            return new DeviceActivityReportModel(resultReports);
        }

        await Task.WhenAll(groups.Select(async channels =>
        {
            var groupRequest = new DeviceActivityReportRequest(request.StartDate, request.EndDate,
                request.StartTimeOfDate, request.EndTimeOfDate, request.DaysOfWeek, channels.ToList());
            var report = await channels.Key.GetDeviceActivityReportAsync(groupRequest, cancellationToken).ConfigureAwait(false);
            if (report is not null && report.ChannelsReports.Count > 0)
            {
                resultReports.AddLink(report);
            }
        })).ConfigureAwait(false);

        return new DeviceActivityReportModel(resultReports);
    }
}
