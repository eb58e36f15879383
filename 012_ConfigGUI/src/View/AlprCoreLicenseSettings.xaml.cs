using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The plate-recognition licence server (AlprCoreLicenseSettingsViewModel), shown within the integrations.
/// </summary>
public partial class AlprCoreLicenseSettings : UserControl
{
    public AlprCoreLicenseSettings() => InitializeComponent();
}
