using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.Reports.DeviceActivity;

/// <summary>
/// A device-activity report as the views show it: one model a channel, following the linked report
/// while its requests still deliver, and whether a search is still in progress.
/// </summary>
public class DeviceActivityReportModel : NotifyObject
{
    private readonly DeviceActivityReport _report;

    public DeviceActivityReportModel(DeviceActivityReport report)
    {
        _report = report ?? throw new ArgumentNullException(nameof(report));
        ChannelsReports = new SynchronizedObservableCollection<DeviceActivityChannelReportModel, DeviceActivityChannelReport>(
            report.ChannelsReports, channelReport => new DeviceActivityChannelReportModel(channelReport), null);
        _report.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(DeviceActivityReport.IsSearchInProgress))
                OnPropertyChanged(nameof(IsSearchInProgress));
        };
    }

    public SynchronizedObservableCollection<DeviceActivityChannelReportModel, DeviceActivityChannelReport> ChannelsReports { get; }

    public bool IsSearchInProgress => _report.IsSearchInProgress;
}
