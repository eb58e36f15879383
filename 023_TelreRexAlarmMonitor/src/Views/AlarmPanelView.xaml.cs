namespace TelreRex.AlarmMonitor.Views;

public partial class AlarmPanelView
{
    public AlarmPanelView()
    {
        InitializeComponent();
    }
}
