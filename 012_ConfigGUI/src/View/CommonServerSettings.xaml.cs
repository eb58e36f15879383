using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Общие настройки сервера (CommonServerSettingsViewModel).
/// </summary>
public partial class CommonServerSettings : UserControl
{
    public CommonServerSettings() => InitializeComponent();
}
