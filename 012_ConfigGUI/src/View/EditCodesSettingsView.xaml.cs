using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Codes alarm rules (EditCodesSettingsViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class EditCodesSettingsView : UserControl
{
    public EditCodesSettingsView() => InitializeComponent();
}
