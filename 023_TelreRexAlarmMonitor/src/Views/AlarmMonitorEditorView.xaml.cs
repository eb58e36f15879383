namespace TelreRex.AlarmMonitor.Views;

public partial class AlarmMonitorEditorView
{
    public AlarmMonitorEditorView()
    {
        InitializeComponent();
    }
}
