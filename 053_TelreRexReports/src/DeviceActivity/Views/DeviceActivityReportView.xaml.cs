using Catel.Windows.Controls;

namespace TelreRex.Reports.DeviceActivity.Views;

public partial class DeviceActivityReportView : UserControl
{
    public DeviceActivityReportView()
    {
        InitializeComponent();
    }
}
