using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Users and groups of the server (AccessSettingsViewModel): users are dragged between the groups.
/// </summary>
public partial class AccessSettings : UserControl
{
    public AccessSettings() => InitializeComponent();
}
