using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The active server's page (ConfigMainViewModel).
/// </summary>
public partial class ConfigMain : UserControl
{
    public ConfigMain() => InitializeComponent();
}
