using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The list of analytics servers (ManageServersViewModel).
/// </summary>
public partial class ManageServers : UserControl
{
    public ManageServers() => InitializeComponent();
}
