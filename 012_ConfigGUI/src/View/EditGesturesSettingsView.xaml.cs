using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Gestures alarm rules (EditGesturesSettingsViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class EditGesturesSettingsView : UserControl
{
    public EditGesturesSettingsView() => InitializeComponent();
}
