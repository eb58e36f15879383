using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Gestures alarm rules (EditGesturesSettingsViewModel): its rules and groups, with their add, edit and delete commands.
/// </summary>
public partial class EditGesturesSettingsView : UserControl
{
    public EditGesturesSettingsView() => InitializeComponent();
}
