using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The servers found on the LAN over SSDP (AutoSearchServersViewModel).
/// </summary>
public partial class AutoSearchServers : UserControl
{
    public AutoSearchServers() => InitializeComponent();
}
