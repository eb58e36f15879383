using System.Windows.Controls;

namespace TelreRex.Reports.Views;

/// <summary>
/// The channel tree of a report (a ChannelsViewModel): each channel's button adds it to the report.
/// </summary>
public partial class ReportChannelsTree : UserControl
{
    public ReportChannelsTree()
    {
        InitializeComponent();
    }
}
