namespace TelreRex.AlarmMonitor.Views;

public partial class AlarmMonitorHeaderView
{
    public AlarmMonitorHeaderView()
    {
        InitializeComponent();
    }
}
