/*
 * Builds a device activity report over the requested channels by querying the analytics HTTP
 * service for each channel in parallel. Each non-empty per-channel report is merged into one
 * shared result. The result's IsSearchInProgress flag is set at the start and cleared after every
 * per-channel task has finished. Each per-channel query turns the client request into the SDK
 * request, then copies zone totals and activity intervals into a DeviceActivityChannelReport.
 */
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.AnalyticsServer.Reports;

public class DeviceActivityReportBuilder
{
    private readonly AnalyticsServer _server;
    private readonly AnalyticServiceHttp _httpService;

    public DeviceActivityReportBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));
        _httpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
    }

    public async Task<DeviceActivityReport> GetDeviceActivityReportAsync(
        DeviceActivityReportRequest request,
        CancellationToken cancellationToken)
    {
        // Every requested channel must be an AnalyticsChannel; any other type makes the cast throw
        // when the sequence is enumerated by ToArray below.
        var serversChannels = request.Channels.Cast<AnalyticsChannel>();

        var result = new DeviceActivityReport { IsSearchInProgress = true };

        // The tasks start as ToArray enumerates them; each adds its report to the shared result
        // only when the report holds data.
        var tasks = serversChannels.Select(async channel =>
        {
            var deviceActivityChannelReport =
                await GetDeviceActivityChannelReport(request, channel, cancellationToken).ConfigureAwait(false);

            if (deviceActivityChannelReport.IsEmptyData())
            {
                return;
            }

            result.AddReport(deviceActivityChannelReport);
        }).ToArray();

        foreach (var task in tasks)
        {
            task.Watch("request for device activity report on one channel failed");
        }

        // The continuation runs whether the tasks succeeded or failed, so the flag is cleared
        // either way, and a failed channel task is not rethrown from this await.
        await Task.WhenAll(tasks).ContinueWith(_ => result.IsSearchInProgress = false, cancellationToken);

        return result;
    }

    private async Task<DeviceActivityChannelReport> GetDeviceActivityChannelReport(
        DeviceActivityReportRequest request,
        AnalyticsChannel channel,
        CancellationToken cancellationToken)
    {
        var externalChannelId = channel.ChannelID;

        // The channel id is sent as a string, and the day-of-week flags are converted by their
        // integer value.
        var eventsRequest = new TelreRex.Analytics.SDK.DeviceActivityReportRequest(
            externalChannelId.ToString(),
            request.StartDate,
            request.EndDate,
            request.StartTimeOfDate,
            request.EndTimeOfDate,
            (TelreRex.Analytics.SDK.DaysOfWeek)(int)request.DaysOfWeek);

        cancellationToken.ThrowIfCancellationRequested();

        // True when none of the server's channels carries this channel's marker; in that case an
        // empty report is returned without any HTTP call.
        var serversChannelExists = _server.Channels.All(r => r.Marker != channel.Marker);

        if (serversChannelExists)
        {
            return new DeviceActivityChannelReport(channel.ExternalSource, Array.Empty<ZoneActivity>(), request);
        }

        var report =
            await _httpService.Events.GetDeviceActivityReportAsync(eventsRequest, cancellationToken)
                .ConfigureAwait(false);

        var result = new DeviceActivityChannelReport(channel.ExternalSource,
            report.ZonesActivities
                .Select(r =>
                    new ZoneActivity(r.Id, r.Active, r.NonActive)).ToArray(), request);

        // Cancellation is checked before each interval, so a long interval list can be stopped
        // partway.
        foreach (var interval in report.Intervals)
        {
            cancellationToken.ThrowIfCancellationRequested();

            result.AddInterval(interval.StartDateTime, interval.EndDateTime, interval.Activity, interval.ZoneId);
        }

        return result;
    }
}
