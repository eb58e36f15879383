/*
 * Holds a report's name and its per-channel chart sets for a printable view. Both constructor
 * arguments are required and kept as given, so later changes to the passed collection show
 * through.
 */
using System;
using System.Collections.ObjectModel;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.SDK;

namespace TelreRex.Reports.Visitors.ViewModels;
public class PrintableReportChartsViewModel : ViewModelBase
{
    public string ReportName { get; }

    public ObservableCollection<ChannelProperties> ChannelProperties { get; }

    public PrintableReportChartsViewModel(string reportName,
        ObservableCollection<ChannelProperties> channelProperties)
    {
        ReportName = reportName ?? throw new ArgumentNullException(nameof(reportName));
        ChannelProperties = channelProperties ?? throw new ArgumentNullException(nameof(channelProperties));
    }
}
