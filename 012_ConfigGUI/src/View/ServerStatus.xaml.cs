/*
 * Loads the markup and scrolls a ScrollViewer by the raw wheel delta.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ConfigGUI.View;

public partial class ServerStatus : UserControl
{
    private void ListBox_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        var scrollviewer = (ScrollViewer)sender;
        // A wheel-up Delta of 120 lowers the offset by 120; setting Handled stops the default
        // scroll.
        scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
        e.Handled = true;
    }

    public ServerStatus() => InitializeComponent();
}
