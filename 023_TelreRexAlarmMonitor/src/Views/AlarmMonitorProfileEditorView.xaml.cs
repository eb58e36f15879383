namespace TelreRex.AlarmMonitor.Views;

public partial class AlarmMonitorProfileEditorView
{
    public AlarmMonitorProfileEditorView()
    {
        InitializeComponent();
    }
}
