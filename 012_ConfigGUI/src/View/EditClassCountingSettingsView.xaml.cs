using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// ClassCounting alarm rules (EditClassCountingSettingsViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class EditClassCountingSettingsView : UserControl
{
    public EditClassCountingSettingsView() => InitializeComponent();
}
