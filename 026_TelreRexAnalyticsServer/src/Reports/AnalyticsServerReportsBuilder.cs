using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.AnalyticsServer.Reports;

/// <summary>
/// The reports of one analytics server, each made by its own builder: people counter, heat map,
/// device activity and visitors.
/// </summary>
public sealed class AnalyticsServerReportsBuilder(AnalyticsServer server, AnalyticServiceHttp httpService) : IReportBuilder
{
    private readonly PeopleCounterReportBuilder _peopleCounter = new(server, httpService);
    private readonly HeatMapReportBuilder _heatMap = new(server, httpService);
    private readonly DeviceActivityReportBuilder _deviceActivity = new(server, httpService);
    private readonly VisitorsReportBuilder _visitors = new(server, httpService);

    public Task<PeopleCounterReportResponse> GetPeopleCounterReportAsync(PeopleCounterReportRequest request, CancellationToken cancellationToken) =>
        _peopleCounter.GetPeopleCounterReportAsync(request, cancellationToken);

    public Task<HeatMapReport> GetHeatMapReportAsync(HeatMapReportRequest request, CancellationToken cancellationToken) =>
        _heatMap.GetHeatMapReportAsync(request, cancellationToken);

    public Task<DeviceActivityReport> GetDeviceActivityReportAsync(DeviceActivityReportRequest request, CancellationToken cancellationToken) =>
        _deviceActivity.GetDeviceActivityReportAsync(request, cancellationToken);

    public Task<UniquePersonReportResponse> GetVisitorsReportAsync(VisitorsReportRequest request, CancellationToken cancellationToken) =>
        _visitors.GetVisitorsReportAsync(request, cancellationToken);

    public Task<bool> CanGetVisitorsReportAsync(VisitorsReportRequest request, CancellationToken cancellationToken) =>
        _visitors.CanExecuteAsync(request, cancellationToken);
}
