using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// ClassCounting alarm rules (EditClassCountingSettingsViewModel): its rules and groups, with their add, edit and delete commands.
/// </summary>
public partial class EditClassCountingSettingsView : UserControl
{
    public EditClassCountingSettingsView() => InitializeComponent();
}
