namespace TelreRex.AlarmMonitor.Views;

public partial class AlarmMonitorWidgetView
{
    public AlarmMonitorWidgetView()
    {
        InitializeComponent();
    }
}
