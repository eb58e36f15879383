using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Reports.DeviceActivity;

/// <summary>
/// One channel's device activity: its zones with their active and inactive shares, and the activity
/// intervals of each zone.
/// </summary>
public class DeviceActivityChannelReportModel
{
    private readonly DeviceActivityChannelReport _report;

    public DeviceActivityChannelReportModel(DeviceActivityChannelReport report)
    {
        _report = report ?? throw new ArgumentNullException(nameof(report));
    }

    public Marker SourceMarker => _report.ChannelMarker;

    public ReadOnlyObservableCollection<ZoneActivity> ZonesActivities => _report.ZonesActivities;

    public ReadOnlyObservableCollection<DeviceActivityReportInterval> Intervals => _report.Intervals;

    public DeviceActivityReportRequest InitialRequest => _report.InitialRequest;

    public bool IsEmptyData() => _report.IsEmptyData();
}
