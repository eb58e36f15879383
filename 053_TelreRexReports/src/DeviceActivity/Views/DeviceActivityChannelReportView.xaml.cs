using System.Windows.Controls;

namespace TelreRex.Reports.DeviceActivity.Views;

public partial class DeviceActivityChannelReportView : UserControl
{
    public DeviceActivityChannelReportView()
    {
        InitializeComponent();
    }
}
