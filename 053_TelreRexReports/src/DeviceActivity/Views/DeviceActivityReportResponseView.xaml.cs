using Catel.Windows.Controls;

namespace TelreRex.Reports.DeviceActivity.Views;

public partial class DeviceActivityReportResponseView : UserControl
{
    public DeviceActivityReportResponseView()
    {
        InitializeComponent();
    }
}
