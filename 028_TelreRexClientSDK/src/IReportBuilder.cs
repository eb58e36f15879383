/*
 * Builds analytics reports for people counting, heat maps, device activity and visitors.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK;

public interface IReportBuilder
{
    Task<PeopleCounterReportResponse> GetPeopleCounterReportAsync(PeopleCounterReportRequest request, CancellationToken cancellationToken);
    Task<HeatMapReport> GetHeatMapReportAsync(HeatMapReportRequest request, CancellationToken cancellationToken);
    Task<DeviceActivityReport> GetDeviceActivityReportAsync(DeviceActivityReportRequest request, CancellationToken cancellationToken);

    Task<UniquePersonReportResponse> GetVisitorsReportAsync(VisitorsReportRequest request, CancellationToken cancellationToken);
    /// <summary>
    /// A paired check for the visitors report that returns whether it can be built for the same
    /// request.
    /// </summary>
    Task<bool> CanGetVisitorsReportAsync(VisitorsReportRequest request, CancellationToken cancellationToken);
}
