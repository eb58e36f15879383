using System.Windows;

namespace TelreRex.AlarmMonitor.Views;

public partial class AlarmPanelView
{
    public AlarmPanelView()
    {
        InitializeComponent();
        // The alarm panel's view model is no drop target: its cells take no channel dropped on them.
        PreviewDragEnter += RefuseDrop;
        PreviewDragOver += RefuseDrop;
        PreviewDrop += RefuseDrop;
    }

    private static void RefuseDrop(object sender, DragEventArgs e)
    {
        e.Effects = DragDropEffects.None;
        e.Handled = true;
    }
}
