using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.Reports.HeatMaps;

/// <summary>
/// A heat-map report as the views show it: one model a channel, following the linked report while
/// its requests still deliver channel reports, and whether a search is still in progress.
/// </summary>
public class HeatMapReportModel : NotifyObject
{
    private readonly HeatMapReport _report;

    public HeatMapReportModel(HeatMapReport report)
    {
        _report = report ?? throw new ArgumentNullException(nameof(report));
        ChannelReports = new SynchronizedObservableCollection<HeatMapChannelReportModel, HeatMapChannelReport>(
            report.ChannelReports, channelReport => new HeatMapChannelReportModel(channelReport), null);
        _report.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(HeatMapReport.IsSearchInProgress))
                OnPropertyChanged(nameof(IsSearchInProgress));
        };
    }

    public static HeatMapReportModel CreateEmpty() => new(new HeatMapReport());

    public SynchronizedObservableCollection<HeatMapChannelReportModel, HeatMapChannelReport> ChannelReports { get; }

    public bool IsSearchInProgress => _report.IsSearchInProgress;
}
